/*
 * Four members numbered explicitly from 1 to 4, so a default zero value names no member.
 */
namespace AlviVio.Models
{
    public enum DienstverbandTypeEnum
    {
        Fulltime = 1,
        Parttime = 2,
        GeenWerkschema = 3,
        Oproepkracht = 4
    }
}
