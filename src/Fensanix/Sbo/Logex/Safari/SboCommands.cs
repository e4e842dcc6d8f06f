namespace Fensanix.Sbo.Logex.Safari
{
    /// <summary>
    /// The Safari customisation's commands; the install tool finds the Safari assembly through it.
    /// </summary>
    public class SboCommands
    {
    }
}
