/*
 * Describes one possible status change of a time registration. It holds the old and new status, a
 * name and message, and the employee and employment ids. Color turns the target status into a
 * display color from HexColors. OvergangenVoorNieuweRegistratie builds the only transition offered
 * for a registration that has not been saved yet.
 */
using AlviVio.Models;
using static AlviVio.Utils.Utilities;
using System.Collections.Generic;
using Xamarin.Forms;

public class TijdregistratieStatusOvergang
{
    public int RegistratieID;
    public TijdregistratieStatusEnum fkOudeStatusID;
    public TijdregistratieStatusEnum fkNieuweStatusID;
    public string Naam;
    public string herhalingsCode;
    public string Melding;
    public int fkWerknemerID;
    public int fkDienstverbandID;

    /// <summary>
    /// Computed on every read from fkNieuweStatusID alone; the old status plays no part.
    /// </summary>
    public Color Color
    {
        get
        {
            Color color;
            switch (fkNieuweStatusID)
            {
                // Onopgeslagen, Gegenereerd, Ingevoerd and any status not listed below all share
                // the Ingevoerd color.
                case TijdregistratieStatusEnum.Onopgeslagen:
                    color = Color.FromHex(HexColors.Ingevoerd);
                    break;
                case TijdregistratieStatusEnum.Gegenereerd:
                    color = Color.FromHex(HexColors.Ingevoerd);
                    break;
                case TijdregistratieStatusEnum.Ingevoerd:
                    color = Color.FromHex(HexColors.Ingevoerd);
                    break;
                case TijdregistratieStatusEnum.Goedgekeurd:
                    color = Color.FromHex(HexColors.Goedgekeurd);
                    break;
                case TijdregistratieStatusEnum.Afgekeurd:
                    color = Color.FromHex(HexColors.Afgekeurd);
                    break;
                case TijdregistratieStatusEnum.Verwerkt:
                    color = Color.FromHex(HexColors.Verwerkt);
                    break;
                case TijdregistratieStatusEnum.Gewijzigd:
                    color = Color.FromHex(HexColors.Gewijzigd);
                    break;
                // Afgevoerd is shown with the Verwijdert color.
                case TijdregistratieStatusEnum.Afgevoerd:
                    color = Color.FromHex(HexColors.Verwijdert);
                    break;
                case TijdregistratieStatusEnum.AfgekeurdAdmin:
                    color = Color.FromHex(HexColors.AfgekeurdAdmin);
                    break;
                case TijdregistratieStatusEnum.GewijzigdWerkgever:
                    color = Color.FromHex(HexColors.GewijzigdWerkgever);
                    break;
                default:
                    color = Color.FromHex(HexColors.Ingevoerd);
                    break;
            }
            return color;
        }
    }

    /// <summary>
    /// Returns a one-item list: a save step from Onopgeslagen to Ingevoerd. Only wnID comes from
    /// the caller; RegistratieID and fkDienstverbandID are set to -1.
    /// </summary>
    public static List<TijdregistratieStatusOvergang> OvergangenVoorNieuweRegistratie(int wnID)
    {
        TijdregistratieStatusOvergang overgOpslaan = new TijdregistratieStatusOvergang
        {
            RegistratieID = -1,
            fkDienstverbandID = -1,
            Melding = "Opslaan",
            fkWerknemerID = wnID,
            herhalingsCode = "",
            Naam = "Opslaan",
            fkOudeStatusID = TijdregistratieStatusEnum.Onopgeslagen,
            fkNieuweStatusID = TijdregistratieStatusEnum.Ingevoerd
        };

        return new List<TijdregistratieStatusOvergang>() { overgOpslaan };
    }
}
