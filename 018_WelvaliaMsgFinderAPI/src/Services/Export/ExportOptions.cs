/*
 * Holds the configured root directory under which export folders are created.
 */
namespace Welvalia.MsgFinder.API.Services.Export
{
    public class ExportOptions
    {
        public string ExportDirectory { get; set; }
    }
}
