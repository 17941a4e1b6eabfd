/*
 * Status values where Onopgeslagen is -1 and the rest count up from Gegenereerd at 0 to
 * GewijzigdWerkgever at 8.
 */
namespace AlviVio.Models
{
    public enum TijdregistratieStatusEnum
    {
        Onopgeslagen = -1,
        Gegenereerd,
        Ingevoerd,
        Goedgekeurd,
        Afgekeurd,
        Verwerkt,
        Gewijzigd,
        Afgevoerd,
        AfgekeurdAdmin,
        GewijzigdWerkgever
    }
}
