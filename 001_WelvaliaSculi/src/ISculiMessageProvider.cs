namespace Welvalia.Sculi
{
    /// <summary>
    /// Message provider handed to ISculiMessageProviderEventHandler. The host's type library declares it; no part calls a member of it, so none is declared here.
    /// </summary>
    public interface ISculiMessageProvider
    {
    }
}
