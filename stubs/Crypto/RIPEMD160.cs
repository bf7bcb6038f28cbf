// Stands in for .NET Framework's System.Security.Cryptography.RIPEMD160 (absent on modern .NET): a real RIPEMD-160 hash.
using System;

namespace System.Security.Cryptography
{
	public abstract class RIPEMD160 : HashAlgorithm
	{
		protected RIPEMD160()
		{
			HashSizeValue = 160;
		}

		public static new RIPEMD160 Create()
		{
			return new RIPEMD160Managed();
		}
	}

	public class RIPEMD160Managed : RIPEMD160
	{
		static readonly byte[] R = Parse("0 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 7 4 13 1 10 6 15 3 12 0 9 5 2 14 11 8 3 10 14 4 9 15 8 1 2 7 0 6 13 11 5 12 1 9 11 10 0 8 12 4 13 3 7 15 14 5 6 2 4 0 5 9 7 12 2 10 14 1 3 8 11 6 15 13");
		static readonly byte[] RR = Parse("5 14 7 0 9 2 11 4 13 6 15 8 1 10 3 12 6 11 3 7 0 13 5 10 14 15 8 12 4 9 1 2 15 5 1 3 7 14 6 9 11 8 12 2 10 0 4 13 8 6 4 1 3 11 15 0 5 12 2 13 9 7 10 14 12 15 10 4 1 5 8 7 6 2 13 14 0 3 9 11");
		static readonly byte[] S = Parse("11 14 15 12 5 8 7 9 11 13 14 15 6 7 9 8 7 6 8 13 11 9 7 15 7 12 15 9 11 7 13 12 11 13 6 7 14 9 13 15 14 8 13 6 5 12 7 5 11 12 14 15 14 15 9 8 9 14 5 6 8 6 5 12 9 15 5 11 6 8 13 12 5 12 13 14 11 8 5 6");
		static readonly byte[] SR = Parse("8 9 9 11 13 15 15 5 7 7 8 11 14 14 12 6 9 13 15 7 12 8 9 11 7 7 12 7 6 15 13 11 9 7 15 11 8 6 6 14 12 13 5 14 13 13 7 5 15 5 8 11 14 14 6 14 6 9 12 9 12 5 15 8 8 5 12 9 12 5 14 6 8 13 6 5 15 13 11 11");
		static readonly uint[] K = { 0x00000000, 0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xA953FD4E };
		static readonly uint[] KR = { 0x50A28BE6, 0x5C4DD124, 0x6D703EF3, 0x7A6D76E9, 0x00000000 };

		readonly uint[] _h = new uint[5];
		readonly byte[] _block = new byte[64];
		int _blockLength;
		long _totalLength;

		public RIPEMD160Managed()
		{
			Initialize();
		}

		static byte[] Parse(string numbers)
		{
			return Array.ConvertAll(numbers.Split(' '), byte.Parse);
		}

		public override void Initialize()
		{
			_h[0] = 0x67452301; _h[1] = 0xEFCDAB89; _h[2] = 0x98BADCFE; _h[3] = 0x10325476; _h[4] = 0xC3D2E1F0;
			_blockLength = 0;
			_totalLength = 0;
		}

		static uint Rol(uint x, int n) { return (x << n) | (x >> (32 - n)); }

		static uint F(int j, uint x, uint y, uint z)
		{
			switch (j / 16)
			{
				case 0: return x ^ y ^ z;
				case 1: return (x & y) | (~x & z);
				case 2: return (x | ~y) ^ z;
				case 3: return (x & z) | (y & ~z);
				default: return x ^ (y | ~z);
			}
		}

		void Compress(byte[] block)
		{
			uint[] x = new uint[16];
			for (int i = 0; i < 16; i++) x[i] = BitConverter.ToUInt32(block, i * 4);
			uint a = _h[0], b = _h[1], c = _h[2], d = _h[3], e = _h[4];
			uint ar = a, br = b, cr = c, dr = d, er = e, t;
			for (int j = 0; j < 80; j++)
			{
				t = Rol(a + F(j, b, c, d) + x[R[j]] + K[j / 16], S[j]) + e;
				a = e; e = d; d = Rol(c, 10); c = b; b = t;
				t = Rol(ar + F(79 - j, br, cr, dr) + x[RR[j]] + KR[j / 16], SR[j]) + er;
				ar = er; er = dr; dr = Rol(cr, 10); cr = br; br = t;
			}
			t = _h[1] + c + dr;
			_h[1] = _h[2] + d + er;
			_h[2] = _h[3] + e + ar;
			_h[3] = _h[4] + a + br;
			_h[4] = _h[0] + b + cr;
			_h[0] = t;
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			_totalLength += cbSize;
			for (int i = ibStart; i < ibStart + cbSize; i++)
			{
				_block[_blockLength++] = array[i];
				if (_blockLength == 64)
				{
					Compress(_block);
					_blockLength = 0;
				}
			}
		}

		protected override byte[] HashFinal()
		{
			long bits = _totalLength * 8;
			byte[] padding = new byte[(_blockLength < 56 ? 56 : 120) - _blockLength + 8];
			padding[0] = 0x80;
			BitConverter.GetBytes(bits).CopyTo(padding, padding.Length - 8);
			HashCore(padding, 0, padding.Length);
			byte[] hash = new byte[20];
			for (int i = 0; i < 5; i++) BitConverter.GetBytes(_h[i]).CopyTo(hash, i * 4);
			Initialize();
			return hash;
		}
	}
}
