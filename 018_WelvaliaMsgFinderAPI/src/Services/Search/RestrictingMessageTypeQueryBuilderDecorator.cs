/*
 * Wraps another query builder and checks the parsed conditions only when the current user lacks
 * the SearchMessages permission; permitted users pass straight through. A restricted set must
 * satisfy three rules. Every condition must be allowed: an ambiguous condition is allowed only if
 * all its meanings are codes. No condition may contain '*'. At least one condition must mean
 * nothing but a code.
 */
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Utility;
using System;
using System.Linq;

namespace Welvalia.MsgFinder.API.Services.Search
{
    /// <summary>
    /// Applies to users without the SearchMessages permission: it checks the parsed conditions and throws
    /// UnauthorizedAccessException before the inner builder runs.
    /// </summary>
    public class RestrictingMessageTypeQueryBuilderDecorator : IRestrictingMessageTypeQueryBuilderDecorator
    {
        public UserContext.IUserContextService UserContextService { get; }
        public IMessageTypeQueryBuilder MessageTypeQueryBuilder { get; }

        /// <summary>
        /// Used only for conditions with a single possible intention; ambiguous conditions are
        /// judged by CodeSearchIntentions instead.
        /// </summary>
        public readonly SearchIntention[] AllowedIntentions = new[] { SearchIntention.DecCode, SearchIntention.HexCode, SearchIntention.Liuid, SearchIntention.Language };
        public readonly SearchIntention[] CodeSearchIntentions = new[] { SearchIntention.DecCode, SearchIntention.HexCode };

        public RestrictingMessageTypeQueryBuilderDecorator(UserContext.IUserContextService userContextService, IMessageTypeQueryBuilder messageTypeQueryBuilder)
        {
            UserContextService = userContextService;
            MessageTypeQueryBuilder = messageTypeQueryBuilder;
        }

        public SearchQuery BuildSearchQuery(SearchCondition[] searchConditions, int? offset, int? limit)
        {
            if (IsSearchRestricted())
            {
                VerifyRestrictedConditions(searchConditions);
            }

            return MessageTypeQueryBuilder.BuildSearchQuery(searchConditions, offset, limit);
        }

        private void VerifyRestrictedConditions(SearchCondition[] searchConditions)
        {
            // The checks run in this order, so the first rule broken decides the message. For
            // example, "12*" read only as DecCode passes this check and fails the wildcard check.
            if (!searchConditions.All(HasAllowedIntentions))
            {
                throw new UnauthorizedAccessException("A restricted search may only specify separate code, liuid and language conditions.");
            }
            
            if (searchConditions.Any(UsesWildcards))
            {
                throw new UnauthorizedAccessException("A restricted search must not contain wildcards.");
            }

            // A lone Liuid condition fails here because no condition is a code. A condition read
            // as both DecCode and HexCode counts as a code. An empty condition array passes the
            // first two checks and throws here.
            if (!searchConditions.Any(HasOnlyCodeIntentions))
            {
                throw new UnauthorizedAccessException("A restricted search must specify one certain code condition");
            }
        }

        private bool HasAllowedIntentions(SearchCondition condition)
        {
            // Mehrdeutige Bedingungen sind nur erlaubt, wenn alle möglichen Intentionen Code-Intentionen sind
            if(condition.PossibleIntentions.Length > 1)
            {
                return HasOnlyCodeIntentions(condition);
            }
            // A single Liuid, Language or code intention passes. A condition with no possible
            // intentions passes as well, because All is true on an empty array.
            return condition.PossibleIntentions.All(intention => this.AllowedIntentions.Contains(intention));
        }

        private bool UsesWildcards(SearchCondition condition)
        {
            // Only the asterisk is treated as a wildcard.
            return condition.Value.Contains("*");
        }

        private bool HasOnlyCodeIntentions(SearchCondition condition)
        {
            return condition.PossibleIntentions.All(intention => this.CodeSearchIntentions.Contains(intention));
        }

        private bool IsSearchRestricted()
        {
            // The permission list is read again on each call, so the decision follows the current
            // user context.
            return !UserContextService.Permissions.Contains(Permission.SearchMessages);
        }
    }
}
