namespace Welvalia.Sculi
{
    using System.Runtime.InteropServices;
    using Welvalia.Sculi;

    
    /// <summary>
    /// This ComImport interface must match the host's COM definition: the Guid, the DispIds and the
    /// member order all have to stay as declared. ActionCount and Action are read together, so a
    /// caller should read ActionCount again after UpdateActions before indexing into the list.
    /// Valid action indices always run from 0 to ActionCount - 1.
    /// </summary>
    [ComImport()]
    [Guid("ACD304C2-D541-4CB6-BFDD-95505A3F5E4F")]
    [TypeIdentifier()]
    public interface ISculiActionsProvider
    {
        /// <summary>
        ///  Get number of actions provided by the plugin
        /// </summary>
        int ActionCount
        {
            // DispIds 102 to 105 belong to the COM contract and must not be renumbered.
            [DispId(102 /* 0x66 */)]
            get;
        }

        /// <summary>
        ///  Get the action description record corresponding to the given action index
        /// </summary>
        /// <param name="ActionIndex">0..ActionCount - 1</param>
        /// <returns>The action descripiton record</returns>
        [DispId(103 /* 0x67 */)]
        TSculiActionRec Action(
            [In()] int ActionIndex
        );

        /// <summary>
        ///  Causes the plugin to update its internal state, such that the ActionCount and Action properties are likely to return different values now.
        /// 
        /// <p>On calls to UpdateActions the plugin should recompile the list of actions offered to the user and pop up a notification to the user so that
        /// he (or her or it) realizes that the scope of actions offered has changed.</p>
        /// </summary>
        [DispId(104 /* 0x68 */)]
        void UpdateActions();

        /// <summary>
        ///  Executes the action identified by the given index
        /// </summary>
        /// <param name="ActionIndex">0..ActionCount - 1</param>
        [DispId(105 /* 0x69 */)]
        void ExecuteAction(
            [In()] int ActionIndex
        );
    }
}
