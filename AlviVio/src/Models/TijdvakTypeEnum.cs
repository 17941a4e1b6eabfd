/*
 * Six members numbered 1 to 6, from Jaar through Dag; a default zero value names no member.
 */
namespace AlviVio.Models
{
    public enum TijdvakTypeEnum
    {
        Jaar = 1,
        Kwartaal = 2,
        Vierweken = 3,
        Maand = 4,
        Week = 5,
        Dag = 6
    }
}
