// Stands in for AESCrypt of the maker's Toolkit library, which can't be had; written from Account's calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Toolkit {
	/// <summary>
	/// Encrypts strings with AES under a key made from the given string. The IV leads the bytes.
	/// </summary>
	public class AESCrypt {
		private byte[] key;

		public AESCrypt(string key) {
			using (SHA256 sha = SHA256.Create())
				this.key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
		}

		public byte[] EncodeString(string s) {
			using (Aes aes = Aes.Create()) {
				aes.Key = key;
				byte[] plain = Encoding.UTF8.GetBytes(s);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] data = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(data, 0);
				cipher.CopyTo(data, aes.IV.Length);
				return data;
			}
		}

		public string DecodeString(byte[] data) {
			if (data.Length == 0) return "";
			using (Aes aes = Aes.Create()) {
				aes.Key = key;
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
				return Encoding.UTF8.GetString(plain);
			}
		}
	}
}
