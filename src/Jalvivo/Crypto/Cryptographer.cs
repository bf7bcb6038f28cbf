namespace Jalvivo.Crypto
{
	/// <summary>
	/// Base of the string encryptors; converts to bool as "is set".
	/// </summary>
	public abstract class Cryptographer
	{
		public abstract string Encrypt(string value);

		public abstract string Decrypt(string value);

		public static implicit operator bool(Cryptographer cryptographer)
		{
			return cryptographer != null;
		}
	}
}
