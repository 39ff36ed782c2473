/*
 * Creates scoped bootstrappers whose application list extends the caller's list by one more name.
 */
using System.Linq;
using Welvalia.Pams.License.Client.Factories.Interfaces;

namespace Welvalia.Pams.License.Client.Factories;

/// <summary>
/// Implements <see cref="IScopedLicenseFileClientServiceBootstrapperFactory"/>.
/// </summary>
public class ScopedLicenseFileClientServiceBootstrapperFactory : IScopedLicenseFileClientServiceBootstrapperFactory
{
    /// <inheritdoc/>
    public ILicenseFileClientServiceBootstrapper Create(string applicationName, string[] currentApplication, ILicenseFileClientServiceBootstrapperInternal parent)
    {
        // Union adds applicationName only if it is missing and keeps the first-seen order, so
        // {"A","B"} plus "C" gives {"A","B","C"} and plus "B" stays {"A","B"}.
        return new ScopedLicenseFileClientServiceBootstrapper(currentApplication.Union(new[] { applicationName }).ToArray(), parent, this);
    }
}
