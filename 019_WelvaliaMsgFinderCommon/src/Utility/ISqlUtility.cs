namespace Welvalia.MsgFinder.Common.Utility
{
    /// <summary>
    /// Some utilities to escape, sanitize SQL strings
    /// </summary>
    public interface ISqlUtility
    {
        /// <summary>
        /// Escapes wildcards in search text
        /// </summary>
        /// <param name="text">Search text</param>
        /// <returns>Returns replaced text.</returns>
        string ConvertWildcards(string text);

        /// <summary>
        /// Replaces text for hex searches
        /// </summary>
        /// <param name="text">Text to replace</param>
        /// <returns>Returns replaced text.</returns>
        string ConvertHexSearchParam(string text);
    }
}
