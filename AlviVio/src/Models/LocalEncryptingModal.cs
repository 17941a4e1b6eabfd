using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AlviVio.Models
{
	/// <summary>
	/// Basis voor modellen die een geheim op dit toestel bewaren. AES, met sleutel en iv via PBKDF2
	/// (Rfc2898DeriveBytes) uit de code (pincode, device id) en een willekeurig zout. De tekst is
	/// zout (16) + controle (16) + versleutelde bytes, in base64. Met een verkeerde code geeft
	/// DecryptPassword een lege string.
	/// </summary>
	public class LocalEncryptingModal
	{
		// 32 bytes sleutel, 16 bytes iv, 16 bytes controle
		static byte[] Sleutels(string code, byte[] zout)
		{
			using (var pbkdf2 = new Rfc2898DeriveBytes(code, zout, 10000, HashAlgorithmName.SHA256))
				return pbkdf2.GetBytes(64);
		}

		public static string EncryptPassword(string tekst, string code)
		{
			var zout = new byte[16];
			using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(zout);
			var s = Sleutels(code, zout);
			var bytes = Encoding.UTF8.GetBytes(tekst);
			using (var aes = Aes.Create())
			using (var encryptor = aes.CreateEncryptor(s.Take(32).ToArray(), s.Skip(32).Take(16).ToArray()))
				return Convert.ToBase64String(zout.Concat(s.Skip(48)).Concat(encryptor.TransformFinalBlock(bytes, 0, bytes.Length)).ToArray());
		}

		public static string DecryptPassword(string versleuteld, string code)
		{
			var b = Convert.FromBase64String(versleuteld);
			if (b.Length < 48) return "";
			var s = Sleutels(code, b.Take(16).ToArray());
			if (!s.Skip(48).SequenceEqual(b.Skip(16).Take(16))) return "";
			using (var aes = Aes.Create())
			using (var decryptor = aes.CreateDecryptor(s.Take(32).ToArray(), s.Skip(32).Take(16).ToArray()))
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(b, 32, b.Length - 32));
		}
	}
}
