/*
 * Adds no members to IQueryBuilder; only its type sets it apart.
 */
namespace Welvalia.MsgFinder.API.Services.Search
{
    public interface IMessageTypeQueryBuilder : IQueryBuilder
    {
    }
}
