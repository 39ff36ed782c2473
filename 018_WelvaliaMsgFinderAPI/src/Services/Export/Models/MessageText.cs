/*
 * Holds one language version of a message type's activation and deactivation texts, together with
 * audit and workflow data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class MessageText
    {
        public int MessageTypeId { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string ModifiedBy { get; set; }

        [Required]
        public string ActivationText { get; set; }

        public string DeactivationText { get; set; }

        public int LanguageId { get; set; }

        public int Version { get; set; }

        public int WorkflowStatusId { get; set; }

        /// <summary>
        /// True only when WorkflowStatusId is exactly 1. Every other status counts as not
        /// questionable.
        /// </summary>
        public bool IsQuestionable => WorkflowStatusId == 1;
    }
}
