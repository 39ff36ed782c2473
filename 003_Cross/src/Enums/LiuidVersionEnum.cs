namespace Cross.Enums
{
    /// <summary>
    /// Set from the LIUID prefix; the default V1 also applies to layouts that carry no format id.
    /// </summary>
    public enum LiuidVersionEnum
    {
        /// <summary>
        /// Version 1 of the LIUID.
        /// </summary>
        V1,

        /// <summary>
        /// Version 2 of the LIUID.
        /// </summary>
        V2
    }
}
