/*
 * Holds the options for one import, built by ImportParametersMapper. A null Type means the type
 * string did not parse, and ImportService rejects that before any importer runs.
 */
namespace Welvalia.MsgFinder.API.Services.Import
{
    public class ImportParameters
    {
        public ImportType? Type { get; set; }
        public bool SimulateOnly { get; set; }
        public bool UpdateExistingTexts { get; set; }
        public bool UpdateTextsNotQuestionable { get; set; }
        public bool UpdateTextsWithHigherVersion { get; set; }
        public bool CreateNewTexts { get; set; }
        public bool CreateNewParentItems { get; set; }
        public string Content { get; set; }
    }
}
