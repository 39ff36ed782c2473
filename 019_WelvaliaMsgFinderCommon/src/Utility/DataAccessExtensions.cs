/*
 * Adds dictionary and localized-entity helpers that fail fast with InvalidOperationException when
 * their receiver is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.Common.Utility
{
    public static class DataAccessExtensions
    {
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null)
            {
                throw new InvalidOperationException("Dictionary must not be null.");
            }

            // A missing key leaves result at default(TValue), so the caller gets null or 0 rather
            // than an exception.
            dictionary.TryGetValue(key, out var result);
            return result;
        }

        public static IOrderedEnumerable<TEntity> OrderByLanguagePreference<TEntity>(this IEnumerable<TEntity> source, params string[] languageNamesInPreferenceOrder)
            where TEntity : ILocalizedEntity
        {
            if (source == null)
            {
                throw new InvalidOperationException("Source must not be null.");
            }

            // Null names are dropped and the rest lowercased, so the match against each entity's
            // language English name ignores case.
            List<string> loweredLanguages = languageNamesInPreferenceOrder.Where(a => a != null).Select(a => a.ToLower()).ToList();
            // OrderBy is stable, so entities of equal rank keep their source order, and the
            // ordered result allows a further ThenBy.
            return source.OrderBy(entity => GetSortIndex(entity, loweredLanguages));
        }

        private static int GetSortIndex(ILocalizedEntity text, IList<string> requestedLanguages)
        {
            int result = requestedLanguages.IndexOf(text.Language.EnglishName.ToLower());
            // Preferences ("German", "English") rank German 0 and English 1; an unlisted language
            // such as French gets int.MaxValue and sorts last.
            return result == -1 ? int.MaxValue : result;
        }
    }
}
