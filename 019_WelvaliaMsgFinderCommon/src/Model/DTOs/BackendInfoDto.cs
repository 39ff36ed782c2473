/*
 * Plain carrier for a backend version, a database version and an online flag.
 */
namespace Welvalia.MsgFinder.Common.Model.DTOs
{
    public class BackendInfoDto
    {
        public string Version { get; set; }
        public string DatabaseVersion { get; set; }
        public bool IsOnline { get; set; }
    }
}
