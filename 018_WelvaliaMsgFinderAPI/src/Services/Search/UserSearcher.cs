/*
 * Searches users by name with paging and maps the page to DTOs through AutoMapper. Filters are
 * added one per word, and the total is counted before the page is cut.
 */
using AutoMapper;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Search
{

    public class UserSearcher : IUserSearcher
    {
        public ILiMsgContext LiMsgContext { get; }
        public IMapper Mapper { get; }

        public UserSearcher(ILiMsgContext liMsgContext, IMapper mapper)
        {
            LiMsgContext = liMsgContext;
            Mapper = mapper;
        }

        /// <summary>
        /// Every space-separated word must appear in either the AD name or the display name (first
        /// and last name).
        /// </summary>
        public async Task<SearchResultSet<UserSearchResultDto>> SearchAsync(string name, int offset, int limit)
        {
            IQueryable<TUser> query = LiMsgContext.Users;

            // Each word adds another Where, so the filters are ANDed. Each iteration's lambda
            // captures its own term. Splitting on single spaces can produce empty terms, for
            // example from doubled spaces.
            foreach (var term in name.Split(' '))
                query = query.Where(x => x.AdName.Contains(term) || (x.FirstName + " " + x.LastName).Contains(term));

            // The count is taken on the filtered but unpaged query, so TotalCount reflects all
            // matches. Ordering by AdName keeps Skip/Take pages stable.
            int total = await query.CountAsync();

            var users = await query.OrderBy(x => x.AdName)
                .Skip(offset)
                .Take(limit)
                .ToListAsync();

            return new SearchResultSet<UserSearchResultDto>
            {
                Results = Mapper.Map<UserSearchResultDto[]>(users),
                TotalCount = total
            };
        }
    }
}
