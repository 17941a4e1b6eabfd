/*
 * Lists user kinds; Auto is -1, so the following members count up from zero, starting at Geen.
 */
namespace AlviVio.Mobile.Web
{
	public enum UserType
	{
		Auto = -1,
		Geen,
		Werknemer,
		Werkgever,
		Klant,
		Administrator
	}
}
