/*
 * The three import kinds from which an importer is chosen.
 */
using System.Xml.Serialization;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public enum ImportType
    {
        Messages,
        Tips,
        Translations
    }
}
