/*
 * Carries an import's rendered log text and whether it ended with errors.
 */
namespace Welvalia.MsgFinder.API.Services.Import
{
    public class ImportResult
    {
        public string Log { get; set; }
        public bool WithErrors { get; set; }
    }
}
