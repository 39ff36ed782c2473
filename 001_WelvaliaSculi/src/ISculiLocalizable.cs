namespace Welvalia.Sculi
{
    /// <summary>
    /// Locale of a configuration (ISculiConfiguration.Locale). The host's type library declares it; no part calls a member of it, so none is declared here.
    /// </summary>
    public interface ISculiLocalizable
    {
    }
}
