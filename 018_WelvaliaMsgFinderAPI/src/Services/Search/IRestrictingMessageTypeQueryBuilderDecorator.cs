/*
 * Empty interface over IQueryBuilder, so only its type sets it apart.
 */
namespace Welvalia.MsgFinder.API.Services.Search
{
    public interface IRestrictingMessageTypeQueryBuilderDecorator : IQueryBuilder
    {
    }
}
