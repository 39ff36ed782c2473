/*
 * Entity for the history.tTipText table: one language's required text for a tip, with version,
 * workflow status and navigation properties to the tip, status and language.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("history.tTipText")]
    public class HistoryTTipText : LiMsgHistoryBaseEntity, ILocalizedEntity
    {
        public int TipId { get; set; }

        [Required]
        public string Text { get; set; }

        public int Version { get; set; }
        public int WorkflowStatusId { get; set; }

        public virtual TTip Tip { get; set; }

        public virtual TWorkflowStatus WorkflowStatus { get; set; }

        /// <summary>
        /// Not a column. True only for WorkflowStatusId 1. Assigning false stores 0, replacing any
        /// other status id.
        /// </summary>
        [NotMapped]
        public bool IsQuestionable
        {
            get { return WorkflowStatusId == 1; }
            set { WorkflowStatusId = value ? 1 : 0; }
        }

        public int LanguageId { get; set; }

        public virtual TLanguage Language { get; set; }
    }
}
