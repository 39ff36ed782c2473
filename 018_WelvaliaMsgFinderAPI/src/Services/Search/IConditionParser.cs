namespace Welvalia.MsgFinder.API.Services.Search
{
    /// <summary>
    /// Define the available search intentions
    /// </summary>
    public enum SearchIntention
    {
        /// <summary>
        /// One value per kind of condition a parsed search term can target.
        /// </summary>
        Group,
        Subgroup,
        Language,
        HexCode,
        DecCode,
        Text,
        /// <summary>
        /// Liuid is used as it stands.
        /// </summary>
        Liuid,
        Component,
        DefineName,
        TipType,
        Priority,
        Spn,
        Fmi,
        Id
    }

    /// <summary>
    /// Interface for a <a cref="SearchCondition"/> parser.
    /// </summary>
    public interface IConditionParser
    {
        /// <summary>
        /// Parses a search conditions string into an array of SearchCondition objects.
        /// </summary>
        /// <param name="conditions">The conditions.</param>
        /// <returns></returns>
        SearchCondition[] Parse(string conditions);
    }
}
