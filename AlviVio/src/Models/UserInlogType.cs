/*
 * Four members with implicit values 0 to 3, so Geen is the default value.
 */
namespace AlviVio.Models
{
    public enum UserInlogType
    {
        Geen,
        Wachtwoord,
        FaceID,
        PINCode
    }
}
