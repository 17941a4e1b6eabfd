/*
 * Contract with a single parameterless Commit call; what gets committed is left to
 * implementations.
 */
namespace AlviVio.Interfaces
{
	public interface ICrossAutofillManager
	{
		void Commit();
	}
}
