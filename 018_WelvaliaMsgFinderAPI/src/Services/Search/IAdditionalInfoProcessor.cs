/*
 * Contract for processing a message type search result set against an IAdditionalInfo; it returns
 * nothing.
 */
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DTOs;


namespace Welvalia.MsgFinder.API.Services.Search
{
    public interface IAdditionalInfoProcessor
    {
        void Process(SearchResultSet<MessageTypeSearchResultDto> searchResultSet, IAdditionalInfo additionalInfo);
    }
}
