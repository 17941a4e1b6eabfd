/*
 * Reads the operating system theme, either directly or as a Task; Theme has no explicit values, so
 * Light is its default.
 */
using System.Threading.Tasks;

namespace AlviVio.Interfaces
{
    public interface IEnvironment
    {
        Theme GetOperatingSystemTheme();
        Task<Theme> GetOperatingSystemThemeAsync();
    }

    public enum Theme
    {
        Light,
        System,
        Dark
    }

}
