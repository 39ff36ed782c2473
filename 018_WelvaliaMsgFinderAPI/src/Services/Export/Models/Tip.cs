/*
 * Describes one tip for export: its tip type by id and code, its relevance flags, and its texts in
 * each language.
 */
using System;
using System.Collections.Generic;

namespace Welvalia.MsgFinder.API.Services.Export.Models
{
    public class Tip
    {
        public int Id { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string ModifiedBy { get; set; }

        public int TipTypeId { get; set; }

        public string TipTypeCode { get; set; }

        public IList<TipText> TipTexts { get; set; }

        public bool IsOperationRelevant { get; set; }

        public bool IsServiceRelevant { get; set; }
    }
}
