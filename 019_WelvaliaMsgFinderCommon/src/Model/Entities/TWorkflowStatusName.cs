/*
 * Name and optional description of a workflow status in one language, each up to 255 characters,
 * with the name required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tWorkflowStatusName")]
    public class TWorkflowStatusName : LiMsgBaseEntity
    {
        public int WorkflowStatusId { get; set; }

        public int LanguageId { get; set; }

        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(255)]
        public string Description { get; set; }

        public virtual TLanguage Language { get; set; }

        public virtual TWorkflowStatus WorkflowStatus { get; set; }
    }
}
