/*
 * Shared string keys for cache entries, so each reader and writer of an entry uses the same key;
 * keys must stay distinct.
 */
namespace Welvalia.MsgFinder.API.Cache
{
    public class CacheKeys
    {
        public static readonly string MessageTranslationTextsCompleteness = "_MessageTranslationTextsCompleteness";
        public static readonly string TipTranslationTextsCompleteness = "_TipTranslationTextsCompleteness";
        public static readonly string BaseData = "_BaseData";
    }
}
