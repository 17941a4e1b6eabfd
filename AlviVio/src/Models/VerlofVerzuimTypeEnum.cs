/*
 * Values fall into numbered blocks: GeenType at -1, Vakantie to ADV at 0 to 3,
 * Tijdspaarfondsverlof to PKB at 11 to 13, Ziekte to Familieomstandigheden at 1000 to 1002, then
 * Onbetaald at 1011 and the last two at 1020 and 1021.
 */
namespace AlviVio.Models
{
    public enum VerlofVerzuimTypeEnum
    {
        GeenType = -1,
        Vakantie = 0,
        Roostervrij,
        Snipperdag,
        ADV,
        Tijdspaarfondsverlof=11,
        TSFSPaaruren,
        PKB,
        Ziekte = 1000,
        Artsenbezoek,
        Familieomstandigheden,
        Onbetaald=1011,
        Ouderschapsverlof=1020,
        Seniorenverlof=1021
    }
}
