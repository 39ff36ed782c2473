/*
 * Link row assigning an export template to a user; all four members are virtual, so Entity
 * Framework can override them in its proxies.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.rtUserExportTemplate")]
    public class RTUserExportTemplate : LiMsgBaseEntity
    {
        public virtual int UserId { get; set; }

        public virtual int ExportTemplateId { get; set; }

        public virtual TUser User { get; set; }

        public virtual TExportTemplate ExportTemplate { get; set; }
    }
}
