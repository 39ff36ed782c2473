/*
 * Declares fixed, named lists of SecuredEntities values, one list for each product area and access
 * tier; the file holds no logic of its own. Every member is a public static readonly array built
 * by an initializer, so each list is created once by the type initializer and then shared by every
 * reader in the process. In the Hzm, PDR, Message Finder and Code Generator families, each higher
 * tier repeats every entry of the tier below and adds more, rather than referencing the lower
 * array. Nothing here combines, searches or checks the lists; that is left to the code that reads
 * them. No call order is needed beyond reading a field.
 */
namespace Welvalia.Sculi.Framework.Security {
    /// <summary>
    /// Static, so it cannot be instantiated or subclassed, and its only state is the arrays below.
    /// readonly fixes each field's reference but not the array contents, so anything that writes an
    /// element through one of these fields changes that list for every later reader in the process.
    /// </summary>
    public static class SculiSecurityOptions {

        /// <summary>
        /// Six entries. Five name windows or the terminal, and the sixth is the PDR trial-version
        /// value, which also opens each of the four PDR tier lists, so that value appears in five
        /// lists in total. Unlike the tier lists, it has no connection entry and no variable level
        /// entries.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionBasicMode = new SecuredEntities[] {
            SecuredEntities.SESculiTracerWindow,
            SecuredEntities.SESculiOpenOfflineWindow,
            SecuredEntities.SESculiInspectorWindow,
            SecuredEntities.SESculiAddressBookWindow,
            SecuredEntities.SESculiTerminal,
            SecuredEntities.SEPMEPDRTrialVersion,
            };  // eof class SculiSecurityOptionBasicMode


        /// <summary>
        /// Two entries, the Liuid window and remote connection. Neither value appears in any other
        /// list in this file, so a set of entities built without this array contains neither of
        /// them.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionDevelEnv = new SecuredEntities[] {
            SecuredEntities.SESculiLiuidWindow,
            SecuredEntities.SESculiRemoteConnection,
            };  // eof class SculiSecurityOptionDevelEnv


        /// <summary>
        /// Smallest Hzm tier, with seven entries: connection, recorder, read levels 0 and 1, write
        /// level 0, dashboard and quickview. Each variable level is a separate enum value, so read
        /// access up to level 1 is written as two entries, level 0 and level 1, and the list itself
        /// carries no threshold. Every Hzm list here follows this pattern and lists each lower
        /// level up to its highest one.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionHzmCustomer = new SecuredEntities[]{
            // Basic (Level 0)
            // behaviour of Stateless Mode
            SecuredEntities.SEConnection,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // behaviour of LMB Server
            // variable level

            //New Customer Level
            SecuredEntities.SELMBVariableReadLevel0,
            SecuredEntities.SELMBVariableReadLevel1,
            SecuredEntities.SELMBVariableWriteLevel0,
            SecuredEntities.SELMBDashboardFunction,
            SecuredEntities.SELMBQuickviewFunction,
            }; // eof enum SculiSecurityOptionHzmCustomer


        /// <summary>
        /// Fifteen entries. It keeps all seven Customer entries and adds read levels 2 and 3,
        /// bleeding, cylinder cut-off, DPF and SCR display, pump code function and pump code
        /// edition. Writing stays at level 0 only. Like Customer, it has no variable editor,
        /// message analyzer or oscilloscope entries; those first appear in the Hzm Service list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionHzmLight = new SecuredEntities[]{
            // Basic (Level 0)
            // behaviour of Stateless Mode
            SecuredEntities.SEConnection,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // behaviour of LMB Server

            SecuredEntities.SELMBVariableReadLevel0,
            SecuredEntities.SELMBVariableReadLevel1,
            SecuredEntities.SELMBVariableReadLevel2,
            SecuredEntities.SELMBVariableReadLevel3,
            SecuredEntities.SELMBVariableWriteLevel0,
            SecuredEntities.SELMBDashboardFunction,
            SecuredEntities.SELMBQuickviewFunction,
            SecuredEntities.SELMBBleedingFunction,
            SecuredEntities.SELMBCylinderCutOffFunction,
            SecuredEntities.SELMBDPFDisplayFunction,
            SecuredEntities.SELMBSCRDisplayFunction,
            SecuredEntities.SELMBPumpCodeFunction,
            SecuredEntities.SELMBPumpCodeEdition,


            }; // eof enum SculiSecurityOptionHzmLight

        /// <summary>
        /// Forty-two entries, a superset of the Hzm Light list. It adds three variable editor
        /// entries, seven message analyzer entries (erase error memory is not among them), the
        /// oscilloscope, read level 4, write level 1, click test, DPF actions, the SCR actuation
        /// entries, statistics, OBD, components, compression test, upgrade and downgrade
        /// management, and the Lidec1 replacement value. Of the two engine-stopped SCR actions,
        /// only pressure release is included here; force priming with the engine stopped is granted
        /// only by the Hzm Supervisor list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionHzmService = new SecuredEntities[] {
            // Basic (Level 0)
            // behaviour of Stateless Mode
            SecuredEntities.SEConnection,
            //variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // behaviour of Oscilloscope
            SecuredEntities.SEOscilloscopeFunction,
            // behaviour of LMB Server
            // variable level
            SecuredEntities.SELMBVariableReadLevel0,
            SecuredEntities.SELMBVariableReadLevel1,
            SecuredEntities.SELMBVariableReadLevel2,
            SecuredEntities.SELMBVariableReadLevel3,
            SecuredEntities.SELMBVariableReadLevel4,
            SecuredEntities.SELMBVariableWriteLevel0,
            SecuredEntities.SELMBVariableWriteLevel1,
            SecuredEntities.SELMBDashboardFunction,
            SecuredEntities.SELMBQuickviewFunction,
            SecuredEntities.SELMBBleedingFunction,
            SecuredEntities.SELMBClickTestFunction,
            SecuredEntities.SELMBCylinderCutOffFunction,
            SecuredEntities.SELMBDPFDisplayFunction,
            SecuredEntities.SELMBDPFActionsFunction,
            SecuredEntities.SELMBSCRDisplayFunction,
            SecuredEntities.SELMBSCRForcePrimingEngineRunningFunction,
            SecuredEntities.SELMBSCRTankHeaterFunction,
            SecuredEntities.SELMBSCRPressureReleaseEngineRunningFunction,
            SecuredEntities.SELMBSCRHeatedLineFunction,
            SecuredEntities.SELMBSCRPressureReleaseEngineStoppedFunction,
            SecuredEntities.SELMBStatisticsFunction,
            SecuredEntities.SELMBOBDFunction,
            SecuredEntities.SELMBComponentsFunction,
            SecuredEntities.SELMBPumpCodeFunction,
            SecuredEntities.SELMBPumpCodeEdition,
            SecuredEntities.SELMBCompressionTestFunction,       
            // firmware management
            SecuredEntities.SELMBUpgradeManager,
            SecuredEntities.SELMBDowngradeManager,
            // EPC
            SecuredEntities.SEPMELidec1ReplacementFunction,
            }; // eof enum SculiSecurityOptionHzmService

        /// <summary>
        /// Fifty-six entries: the forty-two of Hzm Service plus fourteen more. These are erase
        /// error memory, read levels 5 to 7, write levels 2 to 7, SCR force priming with the engine
        /// stopped, reset, pump code show classes and the compression test min/max display. Read
        /// and write both reach level 7, the highest level named in this file. The Hzm lists use
        /// SELMB variable levels and never a SEPMEVariableLevel value, although they do share the
        /// SEPME Lidec1 replacement value with several PME lists.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionHzmSupervisor = new SecuredEntities[] {
            // Basic (Level 0)
            // behaviour of Stateless Mode
            SecuredEntities.SEConnection,
            //variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // behaviour of Oscilloscope
            SecuredEntities.SEOscilloscopeFunction,
            // behaviour of LMB Server
            // variable level
            SecuredEntities.SELMBVariableReadLevel0,
            SecuredEntities.SELMBVariableReadLevel1,
            SecuredEntities.SELMBVariableReadLevel2,
            SecuredEntities.SELMBVariableReadLevel3,
            SecuredEntities.SELMBVariableReadLevel4,
            SecuredEntities.SELMBVariableReadLevel5,
            SecuredEntities.SELMBVariableReadLevel6,
            SecuredEntities.SELMBVariableReadLevel7,
            SecuredEntities.SELMBVariableWriteLevel0,
            SecuredEntities.SELMBVariableWriteLevel1,
            SecuredEntities.SELMBVariableWriteLevel2,
            SecuredEntities.SELMBVariableWriteLevel3,
            SecuredEntities.SELMBVariableWriteLevel4,
            SecuredEntities.SELMBVariableWriteLevel5,
            SecuredEntities.SELMBVariableWriteLevel6,
            SecuredEntities.SELMBVariableWriteLevel7,
            SecuredEntities.SELMBDashboardFunction,
            SecuredEntities.SELMBQuickviewFunction,
            SecuredEntities.SELMBBleedingFunction,
            SecuredEntities.SELMBClickTestFunction,
            SecuredEntities.SELMBCylinderCutOffFunction,
            SecuredEntities.SELMBDPFDisplayFunction,
            SecuredEntities.SELMBDPFActionsFunction,
            SecuredEntities.SELMBSCRDisplayFunction,
            SecuredEntities.SELMBSCRForcePrimingEngineRunningFunction,
            SecuredEntities.SELMBSCRTankHeaterFunction,
            SecuredEntities.SELMBSCRPressureReleaseEngineRunningFunction,
            SecuredEntities.SELMBSCRHeatedLineFunction,
            SecuredEntities.SELMBSCRForcePrimingEngineStoppedFunction,
            SecuredEntities.SELMBSCRPressureReleaseEngineStoppedFunction,
            SecuredEntities.SELMBStatisticsFunction,
            SecuredEntities.SELMBOBDFunction,
            SecuredEntities.SELMBComponentsFunction,
            SecuredEntities.SELMBResetFunction,
            SecuredEntities.SELMBPumpCodeFunction,
            SecuredEntities.SELMBPumpCodeEdition,
            SecuredEntities.SELMBPumpCodeShowClasses,
            SecuredEntities.SELMBCompressionTestFunction,
            SecuredEntities.SELMBCompressionTestMinMaxDisplay, 
            // firmware management
            SecuredEntities.SELMBUpgradeManager,
            SecuredEntities.SELMBDowngradeManager,
            // EPC
            SecuredEntities.SEPMELidec1ReplacementFunction,
            }; // eof enum SculiSecurityOptionHzmSupervisor


        /// <summary>
        /// Smallest PME tier, with seven entries: show variables, filter, message events and datum
        /// filter, the user variable level, the wizard and module info. Every PME list holds
        /// exactly one SEPMEVariableLevel value, naming its own tier, instead of the stacked
        /// numeric levels the Hzm lists use. This tier has no recorder, no file load/save and no
        /// lift entries.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEUser = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelUser,
            // PME Controls
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            };  // eof enum SculiSecurityOptionPMEUser

        /// <summary>
        /// Twelve entries. It has everything in PME User except the user level, plus file
        /// load/save, the message graphic view, the recorder, and both lift read and lift write.
        /// Its single level entry is the customer variable level.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMECustomer = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelCustomer,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            };  // eof enum SculiSecurityOptionPMECustomer 

        /// <summary>
        /// Fourteen entries. It keeps every PME Customer entry except the level, and adds the
        /// message analyzer filter and the module editor. Its single level entry is the authorized
        /// customer variable level.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEAuthorizedCustomer = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerFilter,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelAuthorizedCustomer,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            };  // eof enum SculiSecurityOptionPMEAuthorizedCustomer 

        /// <summary>
        /// Nineteen entries. It is the first PME list with variable grouping, tips, priority, user
        /// acknowledge, the oscilloscope and the Lidec1 replacement value. It grants lift read but
        /// not lift write, while the Customer and Authorized Customer lists grant both, so the PME
        /// tiers do not form a chain in which each list contains the one before it.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEService = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            SecuredEntities.SEOscilloscopeFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelService,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            //EPC
            SecuredEntities.SEPMELidec1ReplacementFunction,
            };  // eof enum SculiSecurityOptionPMEService

        /// <summary>
        /// Twenty-two entries. These are PME Service's entries except its level, plus erase error
        /// memory, lift write and the message stack. Inspector, Shipping and Supervisor hold the
        /// same twenty-two entries in the same order and differ only in their variable level value.
        /// Each is a separate copy, so an entry added to one does not reach the other two.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEInspector = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            SecuredEntities.SEOscilloscopeFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelInspector,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            SecuredEntities.SEPMEMessageStack,
            //EPC
            SecuredEntities.SEPMELidec1ReplacementFunction,
            };  // eof enum SculiSecurityOptionPMEInspector

        /// <summary>
        /// Same entries and order as PME Inspector; the only difference is the shipping variable
        /// level in place of the inspector level.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEShipping = new SecuredEntities[] { 
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            SecuredEntities.SEOscilloscopeFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelShipping,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            SecuredEntities.SEPMEMessageStack,
            //EPC
            SecuredEntities.SEPMELidec1ReplacementFunction,
            };  // eof enum SculiSecurityOptionPMEShipping


        /// <summary>
        /// Same entries and order as PME Inspector; the only difference is the supervisor variable
        /// level in place of the inspector level.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMESupervisor = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            SecuredEntities.SEOscilloscopeFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelSupervisor,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            SecuredEntities.SEPMEMessageStack,
            //EPC
            SecuredEntities.SEPMELidec1ReplacementFunction,
            };  // eof enum SculiSecurityOptionPMESupervisor

        /// <summary>
        /// Twenty-one entries. It matches PME Supervisor minus the message stack, and uses the
        /// system variable level. It still keeps the Lidec1 replacement value, which PME Litronic3
        /// does not.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMESystem = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            SecuredEntities.SEOscilloscopeFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelSystem,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            //EPC C328
            SecuredEntities.SEPMELidec1ReplacementFunction,
            };  // eof enum SculiSecurityOptionPMESystem

        /// <summary>
        /// Eight entries: the seven of PME User with the user level swapped for the authorized user
        /// level, plus the recorder. It has no file load/save, lift or oscilloscope entries.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEAuthorizedUser = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelAuthorizedUser,
            // PME Controls
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            };  // eof enum SculiSecurityOptionPMEAuthorizedUser

        /// <summary>
        /// Fourteen entries. It has all four variable editor entries and six message analyzer
        /// entries, including erase error memory but not tips or user acknowledge. It also holds
        /// the recorder, the key switch level, the wizard and module info. It grants no lift,
        /// oscilloscope or module editor access, although lower tiers such as PME Customer grant
        /// lift access.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMEKeySwitch = new SecuredEntities[] {
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelKeySwitch,
            // PME Controls
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            };  // eof enum SculiSecurityOptionPMEKeySwitch


        /// <summary>
        /// Twenty entries: PME Supervisor's entries minus the message stack and the Lidec1
        /// replacement value, with the Litronic3 variable level. Compared with PME System, it lacks
        /// only the Lidec1 replacement value.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPMELitronic3 = new SecuredEntities[] { 
            // variable editor
            SecuredEntities.SEVariableEditorShowVariables,
            SecuredEntities.SEVariableEditorFilter,
            SecuredEntities.SEVariableEditorFileLoadSave,
            SecuredEntities.SEVariableEditorCollectVarsInGroups,
            // Message Analyzer
            SecuredEntities.SEMessageAnalyzerEvents,
            SecuredEntities.SEMessageAnalyzerTips,
            SecuredEntities.SEMessageAnalyzerDatumFilter,
            SecuredEntities.SEMessageAnalyzerPriority,
            SecuredEntities.SEMessageAnalyzerFilter,
            SecuredEntities.SEMessageAnalyzerGraphic,
            SecuredEntities.SEMessageAnalyzerUserAcknow,
            SecuredEntities.SEMessageAnalyzerEraseErrorMemory,
            // behaviour of Recorder
            SecuredEntities.SERecorderFunction,
            SecuredEntities.SEOscilloscopeFunction,
            // PME variable security level
            SecuredEntities.SEPMEVariableLevelLitronic3,
            // PME Controls
            SecuredEntities.SEPMELiftRead,
            SecuredEntities.SEPMELiftWrite,
            SecuredEntities.SEPMEWizard,
            SecuredEntities.SEPMEModuleInfo,
            SecuredEntities.SEPMEModuleEditor,
            };  // eof enum SculiSecurityOptionPMELitronic3


        /// <summary>
        /// A single-entry list for monitor emulation. The value appears in no other list, so it is
        /// granted only through this array.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionMonitorEmulation = new SecuredEntities[] {
            // PME Extensions
            SecuredEntities.SEPMEMonitorEmulationFunction,
            }; // eof enum SculiSecurityOptionMonitorEmulation


        /// <summary>
        /// First of four PDR tiers, with three entries: trial version, records import and records
        /// download. Each higher PDR tier repeats these three in the same order and adds more.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDRUser = new SecuredEntities[] {
            // PDR Extenstions
            SecuredEntities.SEPMEPDRTrialVersion,
            SecuredEntities.SEPMEPDRRecordsImport,
            SecuredEntities.SEPMEPDRRecordsDownload,
            }; // eof enum SculiSecurityOptionPDRUser

        /// <summary>
        /// Four entries: the three PDR User entries plus the simple data view.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDRCustomer = new SecuredEntities[] {
            // PDR Extenstions
            SecuredEntities.SEPMEPDRTrialVersion,
            SecuredEntities.SEPMEPDRRecordsImport,
            SecuredEntities.SEPMEPDRRecordsDownload,
            SecuredEntities.SEPMEPDRSimpleDataView,
            }; // eof enum SculiSecurityOptionPDRCustomer

        /// <summary>
        /// Five entries: the four PDR Customer entries plus the diagram data view.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDRService = new SecuredEntities[] { 
            // PDR Extenstions
            SecuredEntities.SEPMEPDRTrialVersion,
            SecuredEntities.SEPMEPDRRecordsImport,
            SecuredEntities.SEPMEPDRRecordsDownload,
            SecuredEntities.SEPMEPDRSimpleDataView,
            SecuredEntities.SEPMEPDRDiagramDataView,
            }; // eof enum SculiSecurityOptionPDRService

        /// <summary>
        /// Eight entries: the five PDR Service entries plus the interpreter, the remote SQL
        /// database and the designer. These three values appear in no other list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDRSupervisor = new SecuredEntities[] {  
            // PDR Extenstions
            SecuredEntities.SEPMEPDRTrialVersion,
            SecuredEntities.SEPMEPDRRecordsImport,
            SecuredEntities.SEPMEPDRRecordsDownload,
            SecuredEntities.SEPMEPDRSimpleDataView,
            SecuredEntities.SEPMEPDRDiagramDataView,
            SecuredEntities.SEPMEPDRInterpreter,
            SecuredEntities.SEPMEPDRRemoteSQLDb,
            SecuredEntities.SEPMEPDRDesigner,
            }; // eof enum SculiSecurityOptionPDRSupervisor

        /// <summary>
        /// A single entry that is not part of any PDR tier list. The same value is repeated as the
        /// first entry of the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDRExtended = new SecuredEntities[] {
            // PDR Extenstions
            SecuredEntities.SEPMEPDRExtended,
        };  // eof enum SculiSecurityOptionPDRExtended


        // Extenstions which are defined by basic code
        public static readonly SecuredEntities[] SculiSecurityOptionPDEDefault = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEDefault,
        };  // eof enum SculiSecurityOptionPDEDefault;

        /// <summary>
        /// Single entry. Like every single-entry PDE list below, its value is also copied into the
        /// all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDECFA = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDECFA,
        };  // eof enum SculiSecurityOptionPDECFA;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEKelly = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEKelly,
        };  // eof enum SculiSecurityOptionPDEKelly;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEVibrator = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEVibrator,
        };  // eof enum SculiSecurityOptionPDEVibrator;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEHammer = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEHammer,
        };  // eof enum SculiSecurityOptionPDEHammer;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEPushPull = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEPushPull,
        };  // eof enum SculiSecurityOptionPDEPushPull;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEVdW = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEVdW,
        };  // eof enum SculiSecurityOptionPDEVdW;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDESoilMixing = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDESoilMixing,
        };  // eof enum SculiSecurityOptionPDESoilMixing;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEDryMixing = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEDryMixing,
        };  // eof enum SculiSecurityOptionPDEDryMixing;

        /// <summary>
        /// Single entry; its value is also copied into the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEDynCompaction = new SecuredEntities[] {
            // PDE Extenstions
            SecuredEntities.SEPMEPDEDynCompaction,
        };  // eof enum SculiSecurityOptionPDEDynCompaction;

        /// <summary>
        /// Single entry for the default load recorder package. It is the second-to-last value in
        /// the all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDELoadRecorderDefaultPackage = new SecuredEntities[] {
            SecuredEntities.SEPMELoadRecorderDefaultPackage, 
        };  // eof enum SculiSecurityOptionPDELoadRecorderDefaultPackage

        /// <summary>
        /// Single entry for the analyser load recorder package. It is the last value in the
        /// all-package list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDELoadRecorderAnalyserPackage = new SecuredEntities[] {
            SecuredEntities.SEPMELoadRecorderAnalyserPackage,
            };  // eof enum SculiSecurityOptionPDELoadRecorderAnalyserPackage


        /// <summary>
        /// Thirteen entries: the PDR extended value, the ten PDE values and the two load recorder
        /// package values, which together are the union of the thirteen single-entry lists above.
        /// The values are written out again rather than taken from those arrays, so a new
        /// single-entry PDE list is not part of this package unless its value is also added here by
        /// hand.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEAllPackage = new SecuredEntities[] {
            // PDR Extenstions
            SecuredEntities.SEPMEPDRExtended,
            // PDE Extenstions
            SecuredEntities.SEPMEPDEDefault,
            SecuredEntities.SEPMEPDECFA,
            SecuredEntities.SEPMEPDEKelly,
            SecuredEntities.SEPMEPDEVibrator,
            SecuredEntities.SEPMEPDEHammer,
            SecuredEntities.SEPMEPDEPushPull,
            SecuredEntities.SEPMEPDEVdW,
            SecuredEntities.SEPMEPDESoilMixing,
            SecuredEntities.SEPMEPDEDryMixing,
            SecuredEntities.SEPMEPDEDynCompaction,
            SecuredEntities.SEPMELoadRecorderDefaultPackage,
            SecuredEntities.SEPMELoadRecorderAnalyserPackage,
        };  // eof enum SculiSecurityOptionPDEAllPackage


        /// <summary>
        /// Twenty-four language pack values, one for each language. None of them appears in the
        /// all-package list or in any other list in this file, so they are granted only through
        /// this array.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionPDEAllLangPack = new SecuredEntities[] {
                SecuredEntities.SEPMEPDELangPackEnglish,
                SecuredEntities.SEPMEPDELangPackGerman,
                SecuredEntities.SEPMEPDELangPackDanish,
                SecuredEntities.SEPMEPDELangPackSpanish,
                SecuredEntities.SEPMEPDELangPackFrench,
                SecuredEntities.SEPMEPDELangPackGreek,
                SecuredEntities.SEPMEPDELangPackItalian,
                SecuredEntities.SEPMEPDELangPackDutch,
                SecuredEntities.SEPMEPDELangPackNorwegian,
                SecuredEntities.SEPMEPDELangPackPolish,
                SecuredEntities.SEPMEPDELangPackPortuguese,
                SecuredEntities.SEPMEPDELangPackRussian,
                SecuredEntities.SEPMEPDELangPackFinnish,
                SecuredEntities.SEPMEPDELangPackSwedish,
                SecuredEntities.SEPMEPDELangPackTurkish,
                SecuredEntities.SEPMEPDELangPackLithuanian,
                SecuredEntities.SEPMEPDELangPackHungarian,
                SecuredEntities.SEPMEPDELangPackCzech,
                SecuredEntities.SEPMEPDELangPackRomanian,
                SecuredEntities.SEPMEPDELangPackSlovenian,
                SecuredEntities.SEPMEPDELangPackSlovak,
                SecuredEntities.SEPMEPDELangPackEstonian,
                SecuredEntities.SEPMEPDELangPackLatvian,
                SecuredEntities.SEPMEPDELangPackBulgarian,
        };  // eof enum SculiSecurityOptionPDEAllLangPack


        // Message Finder
        public static readonly SecuredEntities[] SculiSecurityOptionMessageFinderBasic = new SecuredEntities[] {
            // Message Finder
            SecuredEntities.SEMessageFinderFunction,
        };  // eof enum SculiSecurityOptionMessageFinderBasic

        /// <summary>
        /// Two entries: the basic Message Finder function plus message search.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionMessageFinderUser = new SecuredEntities[] { 
            // Message Finder
            SecuredEntities.SEMessageFinderFunction,
            SecuredEntities.SEMessageFinderMessageSearch,
        };  // eof enum SculiSecurityOptionMessageFinderUser

        /// <summary>
        /// Three entries: the Message Finder User entries plus tips search.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionMessageFinderService = new SecuredEntities[] { 
            // Message Finder
            SecuredEntities.SEMessageFinderFunction,
            SecuredEntities.SEMessageFinderMessageSearch,
            SecuredEntities.SEMessageFinderTipsSearch,
        };  // eof enum SculiSecurityOptionMessageFinderService

        /// <summary>
        /// Five entries: the Message Finder Service entries plus tips modify and feeds subscribe.
        /// It grants no message modify, import or export.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionMessageFinderInspector = new SecuredEntities[] {
            // Message Finder
            SecuredEntities.SEMessageFinderFunction,
            SecuredEntities.SEMessageFinderMessageSearch,
            SecuredEntities.SEMessageFinderTipsSearch,
            SecuredEntities.SEMessageFinderTipsModify,
            SecuredEntities.SEMessageFinderFeedsSubscribe,
        };  // eof enum SculiSecurityOptionMessageFinderInspector

        /// <summary>
        /// Ten entries, a superset of Message Finder Inspector. It adds message modify, import,
        /// export, export template modify and base data modify, and these five values appear only
        /// in this list.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionMessageFinderSupervisor = new SecuredEntities[] {
            // Message Finder
            SecuredEntities.SEMessageFinderFunction,
            SecuredEntities.SEMessageFinderMessageSearch,
            SecuredEntities.SEMessageFinderMessageModify,
            SecuredEntities.SEMessageFinderTipsSearch,
            SecuredEntities.SEMessageFinderTipsModify,
            SecuredEntities.SEMessageFinderPerformImport,
            SecuredEntities.SEMessageFinderPerformExport,
            SecuredEntities.SEMessageFinderExportTemplatesModify,
            SecuredEntities.SEMessageFinderFeedsSubscribe,
            SecuredEntities.SEMessageFinderBaseDataModify,
        };  // eof enum SculiSecurityOptionMessageFinderSupervisor

             // Code Generator 
        public static readonly SecuredEntities[] SculiSecurityOptionCodeGenBasic = new SecuredEntities[] {
            // Code Generator 
            SecuredEntities.SEPMECodeGenFunction,
        };  // eof enum SculiSecurityOptionCodeGenBasic

        /// <summary>
        /// Two entries: the basic code generator function, repeated from the basic list, plus
        /// Litronic access code generation.
        /// </summary>
        public static readonly SecuredEntities[] SculiSecurityOptionCodeGenLitronicAccessCodeGeneration = new SecuredEntities[] { 
            // Code Generator 
            SecuredEntities.SEPMECodeGenFunction,
            SecuredEntities.SEPMECodeGenLitronicAccess,
        };  // eof enum SculiSecurityOptionCodeGenLitronicAccessCodeGeneration

        // Extenstions can not be ordered by PME
        public static readonly SecuredEntities[] SculiSecurityOptionAdminPlugin = new SecuredEntities[] {
            SecuredEntities.SEPMEAdminPlugin,
        };  // eof enum SculiSecurityOptionAdminPlugin;



    };  // eof class SculiSecurityOptions
};  // eof namespace Welvalia.Sculi.Framework.Security
