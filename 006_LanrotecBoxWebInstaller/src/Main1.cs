namespace Lanrotec.Box.WebInstaller
{
    /// <summary>
    /// Declares no members, so it adds no state or behaviour.
    /// </summary>
    public class Main1
    {
    }
}
