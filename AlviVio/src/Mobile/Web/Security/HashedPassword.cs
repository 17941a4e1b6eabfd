/*
 * Creates and checks salted SHA-1 password hashes, stored as the 20-byte digest of the password
 * bytes plus salt, followed by that 4-byte random salt. HashPassword draws a fresh salt and hashes
 * with it. Match reads the salt back from the tail of a stored hash, rehashes the candidate
 * password with it and compares the two in fixed time. Hashes travel as BitConverter hex strings
 * ("XX-XX-...") through HashToString and StringToHash. Readable random passwords and the splitting
 * of an 8-byte seed string are produced here too.
 */
using System;
using System.Security.Cryptography;
using System.Globalization;
using System.Text;

namespace AlviVio.Mobile.Web.Security
{
	public class HashedPassword
	{
		/// <summary>
		/// Salt size in bytes, shared by hashing, salt extraction and SplitSeed; changing it makes
		/// hashes already stored stop matching.
		/// </summary>
		const int saltLength = 4;

		// this routine is directly copied from the .Net security samples
		// lengte van de salt wordt 4 bytes (32 bit)
		public static byte[] CreateSalt (int length)
		{
			var rng = new RNGCryptoServiceProvider ();
			var buff = new byte[length];
			rng.GetBytes (buff);
			return buff;
		}

	    public static byte[] CreateSaltedHash(byte[] salt, string password)
	    {
	        // The password text is hashed as its UTF-8 bytes.
	        var unsaltedPassword = Encoding.UTF8.GetBytes(password);
            return CreateSaltedHash(salt, unsaltedPassword);
	    }
	    
		// gesalte het password en maak er een hash van
		public static byte[] CreateSaltedHash (byte[] salt, byte[] unsaltedPassword)
		{
			// The hash input is the password bytes followed by the salt; a 3-byte password and a
			// 4-byte salt give a 7-byte buffer with the salt at offsets 3 to 6.
			var saltedPassword = new byte[unsaltedPassword.Length + salt.Length];

			unsaltedPassword.CopyTo (saltedPassword, 0);
			salt.CopyTo (saltedPassword, unsaltedPassword.Length);

			var saltedPasswordHash = SHA1.Create ().ComputeHash (saltedPassword);
			// The result is the digest followed by the same salt (20 + 4 = 24 bytes), which lets
			// GetSaltFromSaltedHash recover the salt from the last four bytes.
			var saltedHash = new byte[saltedPasswordHash.Length + salt.Length];
			saltedPasswordHash.CopyTo (saltedHash, 0);
			salt.CopyTo (saltedHash, saltedPasswordHash.Length);
			return saltedHash;
		}

		// maakt een hashed password met standaard saltlengte aan
		public static byte[] HashPassword(string password)
		{
		    return CreateSaltedHash (CreateSalt (saltLength), password);
		}

		///<summary>
		/// Controleert of het meegegeven password overeenkomt met het gesalte password
		/// </summary>
		public static bool Match (string password, byte [] saltedHash)
		{
			if (password == null)
				throw new ArgumentNullException ("password");
			if (saltedHash == null)
				throw new ArgumentNullException ("saltedHash");

            // The salt comes from the stored value itself, so rehashing with it reproduces the
            // stored bytes exactly when the password is right.
            var salt = GetSaltFromSaltedHash (saltedHash);   
           	return CompareByteArray(saltedHash, CreateSaltedHash (salt, password));		
		}

		public static byte[] GetSaltFromSaltedHash (byte[] saltedHash)
		{
			var salt = new byte[saltLength];
			// The salt occupies the final saltLength bytes, so for a 24-byte hash the offset is
			// 20; input shorter than four bytes gives a negative offset and an index exception.
			int offset = saltedHash.Length - saltLength;

			for (var i = 0; i < saltLength; i ++) {
				salt [i] = saltedHash [offset + i];
			}
			return salt;
		}
	    
		public static bool Match (string password, string saltedHashString)        
		{
			if (password == null)
				throw new ArgumentNullException ("password");
			if (saltedHashString == null)
				throw new ArgumentNullException ("saltedHashString");

            return Match (password, StringToHash (saltedHashString));
		}

		public static string HashToString (byte[] hash)
		{
            return BitConverter.ToString (hash);
		}


		public static byte[] StringToHash (string s)
		{
			if (s == null)
				throw new ArgumentNullException ("s");

		    // BitConverter output for n bytes has 3n-1 characters (two hex digits per byte, dashes
		    // between), so a valid length leaves remainder 2; "0A-FF" has length 5 and yields
		    // (5+1)/3 = 2 bytes.
		    if (s.Length % 3 != 2)
		        throw new ApplicationException ("String should have format XX-XX-...");
			var bytes = new byte[(s.Length + 1) / 3];
			try {
				for (var i = 0; i < bytes.Length; i ++) {
				    bytes[i] = byte.Parse (s.Substring (3 * i, 2), NumberStyles.HexNumber);
				}
			} catch (Exception e) {
				throw new ApplicationException ("Invalid hash string", e);
			}
			// The round trip rejects anything BitConverter would not have produced, such as
			// lowercase hex or a separator other than a dash.
			if (HashToString (bytes) != s)
				throw new ApplicationException ("StringToHash failed. Expected " + s + ", got " + HashToString(bytes));
			return bytes;
		}

		private static bool CompareByteArray (byte[] array1, byte[] array2)
		{
		    // Lengths are checked first; the byte comparison then takes the same time wherever the
		    // arrays differ, so its timing does not show how many leading bytes matched.
		    if (array1.Length != array2.Length) return false;

		    return CryptographicOperations.FixedTimeEquals (array1, array2);
		}

        // Creates a new password of specified length
        // Removes 0-like characters to maintain readability
        public static string CreateNewPassword(int lengte)
        {
            char[] resultString = {};
            {
                resultString = new char[lengte];
                // 26 characters; the letters g, i, j, l, o and s and the digits 0, 1, 5 and 9 are
                // left out.
                char[] letters = new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'h', 'k', 'm', 'n', 'p', 'q', 'r', 't', 'u', 'v', 'w', 'x', 'y', 'z', '2', '3', '4', '6', '7', '8' };

                for (var n = 0; n < lengte; n++)
                {
                    // The upper bound is exclusive, so the index runs from 0 to 25 and every
                    // character is equally likely.
                    var index = RandomNumberGenerator.GetInt32(0, letters.Length);
                    resultString[n] = letters[index];
                }
            }
            return new string(resultString);
        }

	    /// <summary>
	    /// Unlike a password hash, this 8-byte value keeps the salt at the front: bytes 0 to 3
	    /// become the salt and bytes 4 to 7 the seed.
	    /// </summary>
	    public static void SplitSeed(string seedString, out byte[] salt, out byte[] seed)
	    {
            var saltedHash = StringToHash(seedString);
	        if (saltedHash.Length != 8)
	            throw new ApplicationException(string.Format("Onverwachte seed - lengte 8 verwacht, heeft lengte {0}", saltedHash.Length));
            salt = new byte[saltLength];
            seed = new byte[saltedHash.Length - saltLength];
            for (var i = 0; i < salt.Length; i++)
                salt[i] = saltedHash[i];
            for (var i = salt.Length; i < saltedHash.Length; i++)
                seed[i - salt.Length] = saltedHash[i];
        }
	}
}
