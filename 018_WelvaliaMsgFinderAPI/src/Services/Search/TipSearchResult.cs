/*
 * Holds one tip row read from the search SQL, by column name Id, TipTypeId and TotalCount, plus
 * related data attached in memory afterwards.
 */
using System.Collections.Generic;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Search
{
    internal class TipSearchResult
    {
        public int Id { get; set; }
        public int TipTypeId { get; set; }
        public int TotalCount { get; set; }
        public TTipType TipType { get; set; }
        public List<TTipText> TipTexts { get; set; }
        public List<TMessageType> RelatedMessageTypes { get; set; }
    }
}
