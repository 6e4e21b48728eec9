namespace Syvabex.CyviLix
{
    /// <summary>
    /// Silent and Normal print no progress; only Verbose enables GarreTec's throttled messages.
    /// </summary>
    public enum Verbosity
    {
        Silent,
        Normal,
        Verbose
    }
}
