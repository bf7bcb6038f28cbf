/*
 * Names the hash algorithms selectable, with None meaning no hashing.
 */
namespace Jalvivo.Crypto
{
	public enum HashType
	{
		None,
		MD5,
		SHA1,
		SHA256,
		SHA384,
		SHA512,
		RIPEMD160
	}
}
