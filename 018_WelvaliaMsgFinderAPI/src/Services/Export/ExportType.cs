/*
 * The five kinds of export: messages, tips, a missing variant of each, and XML.
 */
namespace Welvalia.MsgFinder.API.Services.Export
{
    public enum ExportType
    {
        Messages,
        MessagesMissing,
        Tips,
        TipsMissing,
        XML
    }
}
