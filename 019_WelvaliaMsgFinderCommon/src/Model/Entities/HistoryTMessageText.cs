/*
 * Entity for the history.tMessageText table: one language's activation and deactivation text for a
 * message type, with version, workflow status and navigation properties. Only ActivationText is
 * required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("history.tMessageText")]
    public class HistoryTMessageText : LiMsgHistoryBaseEntity, ILocalizedEntity
    {
        public int MessageTypeId { get; set; }

        [Required]
        public string ActivationText { get; set; }

        public string DeactivationText { get; set; }

        public int Version { get; set; }
        public int WorkflowStatusId { get; set; }

        public virtual TMessageType MessageType { get; set; }

        public virtual TWorkflowStatus WorkflowStatus { get; set; }

        /// <summary>
        /// Not stored as a column. It reads true only when WorkflowStatusId is 1. Setting false
        /// writes 0, so a status of 2 becomes 0.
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
