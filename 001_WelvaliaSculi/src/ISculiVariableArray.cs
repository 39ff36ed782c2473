namespace Welvalia.Sculi
{
    /// <summary>
    /// Array over the first dimension of a two-dimensional variable (ISculiVariable2D.X). The host's type library declares it; no part calls a member of it, so none is declared here.
    /// </summary>
    public interface ISculiVariableArray
    {
    }
}
