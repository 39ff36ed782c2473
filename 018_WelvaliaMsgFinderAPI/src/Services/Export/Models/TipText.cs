/*
 * Holds one language version of a tip's text, together with version, audit and workflow data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class TipText
    {
        public int TipId { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string ModifiedBy { get; set; }

        [Required]
        public string Text { get; set; }

        public int Version { get; set; }

        public int LanguageId { get; set; }

        public int WorkflowStatusId { get; set; }

        /// <summary>
        /// True only when WorkflowStatusId is exactly 1.
        /// </summary>
        public bool IsQuestionable => WorkflowStatusId == 1;
    }
}
