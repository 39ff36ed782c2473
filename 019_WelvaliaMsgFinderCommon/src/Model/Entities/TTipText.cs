using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tTipText")]
    public class TTipText : LiMsgBaseEntity, ILocalizedEntity
    {
        public int TipId { get; set; }

        [Required]
        public string Text { get; set; }

        /// <summary>
        /// Diese Eigenschaft kennt den Status der Workflow-Instanz.
        /// </summary>
        public int WorkflowStatusId { get; set; }

        public virtual TTip Tip { get; set; }

        public virtual TWorkflowStatus WorkflowStatus { get; set; }

        /// <summary>
        /// Die Eigenschaft ist eine Hilfeigenschaft, die mit der Standard-Workflow-Instanz verknüpft ist.
        /// Es wird verglichen, ob der Id-Wert der Workflow-Instanz dem Wert entspricht, der für den den Zustand
        /// "gewählt, prüfenswert" steht.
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
