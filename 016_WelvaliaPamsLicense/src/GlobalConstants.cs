/*
 * Shared constants: a service namespace and the schema version stamped on new license files.
 */
namespace Welvalia.Pams.License
{
    public static class GlobalConstants
    {
        public const string LicenseServiceNamespace = "http://pams.welvalia.example/license/versionedService/201811";
        public const decimal LicenseFileSchema = 7.0m;
    }
}
