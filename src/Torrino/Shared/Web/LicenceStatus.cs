namespace Torrino.Shared.Web
{
    /// <summary>
    /// Disabled is value 0, so a default or failed lookup reads as Disabled.
    /// </summary>
    public enum LicenceStatus
    {
        Disabled
    }
}
