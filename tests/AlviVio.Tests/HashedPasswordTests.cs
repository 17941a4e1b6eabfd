/*
 * Checks the login handshake's hashing with fixed input, using the same HashedPassword calls that
 * AlviVioUser.GetAsync uses.
 */
using AlviVio.Mobile.Web.Security;
using Xunit;

namespace AlviVio.Tests
{
    /// <summary>
    /// The login handshake's test vector through the app's HashedPassword, the
    /// way AlviVioUser.GetAsync computes it.
    /// </summary>
    public class HashedPasswordTests
    {
        [Fact]
        public void HandshakeTestVector()
        {
            // The seed is split into two four-byte salts. Each expected hex string ends with its
            // salt: 01-02-03-04 for the password hash, and 0A-0B-0C-0D for the server's hash over
            // that hash.
            HashedPassword.SplitSeed("01-02-03-04-0A-0B-0C-0D", out byte[] pwdSalt, out byte[] serverSalt);
            byte[] clientHash = HashedPassword.CreateSaltedHash(pwdSalt, "geheim");

            Assert.Equal("8B-1A-18-76-44-23-95-96-84-44-78-DE-E3-63-E6-BB-56-2A-69-57-01-02-03-04", HashedPassword.HashToString(clientHash));
            Assert.Equal("65-2D-BC-41-A5-7E-8E-96-BA-1E-E1-5C-9E-85-D1-AD-43-1A-4A-48-0A-0B-0C-0D",
                HashedPassword.HashToString(HashedPassword.CreateSaltedHash(serverSalt, clientHash)));
            Assert.True(HashedPassword.Match("geheim", clientHash));
            Assert.False(HashedPassword.Match("Geheim", clientHash));
        }
    }
}
