namespace Cross.Enums
{
    /// <summary>
    /// Dialog result.
    /// </summary>
    public enum DialogResultEnum
    {
        /// <summary>
        /// The dialog should be closed and do not proceed
        /// </summary>
        Negative,

        /// <summary>
        /// The dialog is confirmed, the affirmative action can proceed.
        /// </summary>
        Affirmative,

        /// <summary>
        /// similar to the <see cref="Affirmative"/>, however it notifies a first auxiliary button was pressed.
        /// </summary>
        FirstAuxiliary,

        /// <summary>
        /// similar to the <see cref="Affirmative"/>, however it notifies a second auxiliary button was pressed.
        /// </summary>
        SecondAuxiliary
    }
}
