/*
 * Specializes the base user for administrators: the constructor passes UserType.Administrator
 * along with all its arguments unchanged, and the controller name is fixed as "Administrator".
 */
namespace AlviVio.Mobile.Web
{
    public class AlviVioAdministrator : AlviVioUser
    {
        public AlviVioAdministrator(int loginId, int id, string naam, string username, string token, TokenProviderBase tokenProvider, bool otp)
            : base(UserType.Administrator, loginId, id, naam, username, token, tokenProvider, otp)
        {
        }

        protected override string GetControllerName()
        {
            return "Administrator";
        }
    }
}
