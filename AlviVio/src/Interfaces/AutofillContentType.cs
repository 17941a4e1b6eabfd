/*
 * Enumerates autofill content kinds, with None as zero so an unset value means none.
 */
namespace AlviVio.Interfaces
{
	public enum AutofillContentType
	{
		None = 0,
		Username = 1,
		Password = 2,
		OTP = 3
	}
}
