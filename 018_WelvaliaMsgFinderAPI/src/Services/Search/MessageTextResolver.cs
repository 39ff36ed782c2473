/*
 * Looks up a message type's activation or deactivation text by numeric code and language English
 * name. The AdditionalInfoContext chooses which of the two texts is returned. No match or several
 * matches produce the marker strings "[not found]" and "[ambiguous]" instead of an exception.
 */
using System.Linq;
using Welvalia.AddInfoLib;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class MessageTextResolver : IMessageTextResolver<AdditionalInfoContext>
    {
        public ILiMsgContext LimsgContext { get; }

        public MessageTextResolver(ILiMsgContext limsgContext)
        {
            LimsgContext = limsgContext;
        }

        public string ResolveText(uint messageCode, AdditionalInfoContext context)
        {
            // Loading the matches into a list lets both count checks and Single run on one query
            // result.
            var result = LimsgContext.MessageTexts.Where(_ => _.MessageType.Code == messageCode && _.Language.EnglishName == context.LanguageEnglishName).ToList();
            if (result.Count == 0)
            {
                return "[not found]";
            }

            if (result.Count > 1)
            {
                return "[ambiguous]";
            }

            var messageText = result.Single();
            if (context.UseActivationText)
            {
                return messageText.ActivationText;
            }

            return messageText.DeactivationText;
        }
    }
}
