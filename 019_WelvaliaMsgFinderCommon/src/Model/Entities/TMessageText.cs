/*
 * Activation text and optional deactivation text of one message type in one language, each with a
 * workflow status.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tMessageText")]
    public class TMessageText : LiMsgBaseEntity, ILocalizedEntity
    {
        public int MessageTypeId { get; set; }

        [Required]
        public string ActivationText { get; set; }

        public string DeactivationText { get; set; }

        public int WorkflowStatusId { get; set; }

        public virtual TMessageType MessageType { get; set; }

        public virtual TWorkflowStatus WorkflowStatus { get; set; }

        /// <summary>
        /// Derived from WorkflowStatusId: it reads true only for status 1, and setting it writes 1
        /// or 0, so a status of 3 reads false, and setting false on it replaces the 3 with 0.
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
