namespace Welvalia.Sculi
{
    /// <summary>
    /// Unit translator of a plug-in context (ISculiPluginsContext.UnitTranslator). The host's type library declares it; no part calls a member of it, so none is declared here.
    /// </summary>
    public interface ISculiPhysicalUnitTranslator
    {
    }
}
