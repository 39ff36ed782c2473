/*
 * Workflow state with a required code of up to forty characters, referenced by message and tip
 * texts through WorkflowStatusId and named per language by TWorkflowStatusName.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Welvalia.MsgFinder.Common.Model.Entities
{
    [Table("data.tWorkflowStatus")]
    public class TWorkflowStatus : LiMsgBaseEntity
    {
        [Required]
        [StringLength(40)]
        public string Code { get; set; }

        public virtual ICollection<TMessageText> MessageTexts { get; set; }

        public virtual ICollection<TTipText> TipTexts { get; set; }

        public virtual ICollection<TWorkflowStatusName> WorkflowStatusNames { get; set; }

        /// <summary>
        /// Empty sets keep the three navigations non-null on new instances.
        /// </summary>
        public TWorkflowStatus()
        {
            MessageTexts = new HashSet<TMessageText>();
            TipTexts = new HashSet<TTipText>();
            WorkflowStatusNames = new HashSet<TWorkflowStatusName>();
        }
    }
}
