/*
 * Tests the store of remembered users and its encryption. AddUser keeps the password encrypted
 * under the PIN. GetPassword gives it back only for that PIN and returns "" for another one.
 * DeleteUser empties the store. LocalEncryptingModal gives back the text only with the same key.
 */
using System;
using System.IO;
using AlviVio.Models;
using Xunit;

namespace AlviVio.Tests
{
    // Remembered users on the Xamarin.Essentials stand-in (SecureStorage in $PHONE_DATA_DIR).
    [Collection("PhoneData")]
    public class LocalPincodeModelTests
    {
        public LocalPincodeModelTests()
        {
            // xUnit builds a new instance for each test, so every test gets its own empty data
            // folder and GetUsers starts empty.
            Environment.SetEnvironmentVariable("PHONE_DATA_DIR", Path.Combine(Path.GetTempPath(), "alvivio-pin-" + Guid.NewGuid()));
        }

        [Fact]
        public void AddUser_GetPassword_DeleteUser()
        {
            LocalPincodeModel.AddUser(new LocalPincodeModel { Gebruikersnaam = "jan", Wachtwoord = "geheim!", LoginType = UserInlogType.PINCode, LastLogin = DateTime.Now }, "123456");

            var jan = LocalPincodeModel.GetUsers().Result.Find(u => u.Gebruikersnaam == "jan");
            Assert.Equal(UserInlogType.PINCode, jan.LoginType);
            Assert.NotEqual("geheim!", jan.Wachtwoord);
            Assert.Equal("geheim!", jan.GetPassword("123456").Result);
            // A wrong PIN gives an empty string rather than an exception.
            Assert.Equal("", jan.GetPassword("654321").Result);

            LocalPincodeModel.DeleteUser("jan");
            Assert.Empty(LocalPincodeModel.GetUsers().Result);
        }

        [Fact]
        public void EncryptDecrypt()
        {
            var versleuteld = LocalEncryptingModal.EncryptPassword("tekst", "sleutel");
            Assert.DoesNotContain("tekst", versleuteld);
            Assert.Equal("tekst", LocalEncryptingModal.DecryptPassword(versleuteld, "sleutel"));
            // Decrypting with another key has to return some other string; an exception here would
            // fail the test.
            Assert.NotEqual("tekst", LocalEncryptingModal.DecryptPassword(versleuteld, "andere sleutel"));
        }
    }
}
