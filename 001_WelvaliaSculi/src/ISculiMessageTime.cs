namespace Welvalia.Sculi
{
    /// <summary>
    /// Time stamp and duration of a message (ISculiMessage). The host's type library declares it; no part calls a member of it, so none is declared here.
    /// </summary>
    public interface ISculiMessageTime
    {
    }
}
