/*
 * Fills in the wildcard placeholders of message search results, using two additional-info values
 * that arrive as hex strings. Process parses both strings into optional unsigned integers. It then
 * passes each non-null activation or deactivation text, the parsed pair and a context naming the
 * text kind and the result's language to the injected text processor. Each text is overwritten
 * with what the processor returns, so the result set is changed in place.
 */
using System;
using System.Linq;
using Welvalia.AddInfoLib;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class AdditionalInfoProcessor : IAdditionalInfoProcessor
    {
        public ITextProcessor<AdditionalInfoContext> TextProcessor { get; }

        public AdditionalInfoProcessor(ITextProcessor<AdditionalInfoContext> textProcessor)
        {
            TextProcessor = textProcessor;
        }

        public void Process(SearchResultSet<MessageTypeSearchResultDto> searchResultSet, IAdditionalInfo additionalInfo)
        {
            // When only one value is missing, processing still runs, and that slot becomes null in
            // the parsed array.
            if (additionalInfo.AdditionalInfo1 == null && additionalInfo.AdditionalInfo2 == null)
            {
                return;
            }

            // The array always has two slots, value 1 then value 2. A slot holds null when its
            // string is blank, longer than eight characters or not valid hex, so each value keeps
            // its position.
            var additionalInfoArray = new[]
            {
                additionalInfo.AdditionalInfo1,
                additionalInfo.AdditionalInfo2
            }.Select(ParseHexString).ToArray();

            foreach (var searchResult in searchResultSet.Results)
            {
                if (searchResult.ActivationText != null)
                {
                    searchResult.ActivationText = TextProcessor.ReplaceWildcards(searchResult.ActivationText, additionalInfoArray,
                        new AdditionalInfoContext
                        {
                            UseActivationText = true,
                            LanguageEnglishName = searchResult.LanguageEnglishName
                        });
                }

                if (searchResult.DeactivationText != null)
                {
                    searchResult.DeactivationText = TextProcessor.ReplaceWildcards(searchResult.DeactivationText, additionalInfoArray,
                        new AdditionalInfoContext
                        {
                            UseActivationText = false,
                            LanguageEnglishName = searchResult.LanguageEnglishName
                        });
                }
            }
        }

        /// <summary>
        /// Eight hex digits are the most a 32-bit value can hold. For example, "1A" gives 26,
        /// "FFFFFFFF" gives 4294967295, and the nine-character "100000000" gives null from the
        /// length check.
        /// </summary>
        private static uint? ParseHexString(string hexString)
        {
            if (string.IsNullOrWhiteSpace(hexString))
            {
                return null;
            }

            if (hexString.Length > 8)
            {
                return null;
            }

            // Any conversion failure, such as the non-hex "G1", becomes null instead of an
            // exception.
            try
            {
                return Convert.ToUInt32(hexString, 16);
            }
            catch
            {
                return null;
            }
        }
    }
}
