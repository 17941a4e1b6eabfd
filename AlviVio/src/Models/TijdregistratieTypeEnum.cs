/*
 * Only two members, with values 1 and 5; any other number, including the default zero, matches
 * none.
 */
namespace AlviVio.Models
{
    public enum TijdregistratieTypeEnum
    {
        Werkuren = 1,
        Afwezig = 5
    }
}
