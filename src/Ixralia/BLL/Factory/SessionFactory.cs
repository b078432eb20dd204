/*
 * Holds one process-wide BLLSession, reached through SessionFactory.SessionService, whose
 * properties hand out business-logic objects. Each property asks Get for its type. The first
 * request builds the object with its parameterless constructor and caches it by type in a
 * concurrent dictionary, and every later request returns that same instance. Because the session
 * is static, each cached object is shared by every thread and request for the life of the process.
 */
using System;
using System.Collections.Concurrent;

namespace Ixralia.BLL.Factory
{
    /// <summary>
    /// The initializer runs once, during static initialization, so SessionService never changes and
    /// is never null.
    /// </summary>
    public static class SessionFactory
    {
        /// <summary>The session of business classes that the controllers reach as mSession</summary>
        public static BLLSession SessionService { get; } = new BLLSession();
    }

    /// <summary>The business classes, each made on first use</summary>
    public class BLLSession
    {
        /// <summary>
        /// Keyed by the concrete type, so at most one instance of each business class is stored,
        /// whichever property asks for it.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> blls = new ConcurrentDictionary<Type, object>();

        private T Get<T>() where T : new()
        {
            // When threads race on first use, GetOrAdd may run the factory more than once, but
            // only one result is stored and returned to all of them; a constructor with side
            // effects can thus run twice. The cast holds because each key is the typeof of the
            // value stored under it.
            return (T)blls.GetOrAdd(typeof(T), t => new T());
        }

        /// <summary>
        /// Every property goes through Get, so reading the same property twice returns the same
        /// object, and no instance is built until its property is first read.
        /// </summary>
        public QualityConfigBLL QualityConfigBLL => Get<QualityConfigBLL>();
        public QualityTaskBLL QualityTaskBLL => Get<QualityTaskBLL>();
        public QualityMonitorBLL QualityMonitorBLL => Get<QualityMonitorBLL>();
        public VisitBLL VisitBLL => Get<VisitBLL>();
        /// <summary>
        /// RemindMail.Fill reads reminder templates through this shared instance.
        /// </summary>
        public RemindConfigBLL RemindConfigBLL => Get<RemindConfigBLL>();
        public StudyBLL StudyBLL => Get<StudyBLL>();
        public RoleUserBLL RoleUserBLL => Get<RoleUserBLL>();
        public ImHistoryBLL ImHistoryBLL => Get<ImHistoryBLL>();
        public DataOperate DataOperate => Get<DataOperate>();

        // Form designer and translations
        public ModuleBLL ModuleBLL => Get<ModuleBLL>();
        /// <summary>
        /// A class whose constructor throws does so only when its property is first read; GetOrAdd
        /// stores nothing then, so the next read tries to construct it again.
        /// </summary>
        public VersionBLL VersionBLL => Get<VersionBLL>();
        public FormNavBLL FormNavBLL => Get<FormNavBLL>();
        public FormItemBLL FormItemBLL => Get<FormItemBLL>();
        public FormItemTypeBLL FormItemTypeBLL => Get<FormItemTypeBLL>();
        public FormItemSystemBLL FormItemSystemBLL => Get<FormItemSystemBLL>();
        public FormSearchBLL FormSearchBLL => Get<FormSearchBLL>();
        public FormSearchItemBLL FormSearchItemBLL => Get<FormSearchItemBLL>();
        public FormFilterBLL FormFilterBLL => Get<FormFilterBLL>();
        public FormFilterConditionBLL FormFilterConditionBLL => Get<FormFilterConditionBLL>();
        public FormSortBLL FormSortBLL => Get<FormSortBLL>();
        public FormSortItemBLL FormSortItemBLL => Get<FormSortItemBLL>();
        public FormLayoutBLL FormLayoutBLL => Get<FormLayoutBLL>();
        public FormLayoutItemBLL FormLayoutItemBLL => Get<FormLayoutItemBLL>();
        public FormPageBLL FormPageBLL => Get<FormPageBLL>();
        public FormPageItemBLL FormPageItemBLL => Get<FormPageItemBLL>();
        public FormViewBLL FormViewBLL => Get<FormViewBLL>();
        public FormDataSetBLL FormDataSetBLL => Get<FormDataSetBLL>();
        public FormDataSetFilterBLL FormDataSetFilterBLL => Get<FormDataSetFilterBLL>();
        /// <summary>
        /// The properties are independent lookups, with no order of creation between them; one
        /// class reaching another through the session triggers that one's creation on demand.
        /// </summary>
        public FormGridBLL FormGridBLL => Get<FormGridBLL>();
        public FormGridItemBLL FormGridItemBLL => Get<FormGridItemBLL>();
        public FormGridItemButtonBLL FormGridItemButtonBLL => Get<FormGridItemButtonBLL>();
        public FormGridItemButtonMapBLL FormGridItemButtonMapBLL => Get<FormGridItemButtonMapBLL>();
        public ButtonBLL ButtonBLL => Get<ButtonBLL>();
        public ItemDictionaryBLL ItemDictionaryBLL => Get<ItemDictionaryBLL>();
        public ItemDictionaryEntryBLL ItemDictionaryEntryBLL => Get<ItemDictionaryEntryBLL>();
        public AutocodeBLL AutocodeBLL => Get<AutocodeBLL>();
        public TranslateBLL TranslateBLL => Get<TranslateBLL>();

        // progress, milestones, statistics, tasks, study history
        public ProgressBLL ProgressBLL => Get<ProgressBLL>();
        public ProgressRunningBLL ProgressRunningBLL => Get<ProgressRunningBLL>();
        public ProgressTemplateBLL ProgressTemplateBLL => Get<ProgressTemplateBLL>();
        public ProgressConfigBLL ProgressConfigBLL => Get<ProgressConfigBLL>();
        public ProgressEventBLL ProgressEventBLL => Get<ProgressEventBLL>();
        public ProgressRemindBLL ProgressRemindBLL => Get<ProgressRemindBLL>();
        public ProgressRecordBLL ProgressRecordBLL => Get<ProgressRecordBLL>();
        public ProgressSwitchBLL ProgressSwitchBLL => Get<ProgressSwitchBLL>();
        public ProgressDebugLogBLL ProgressDebugLogBLL => Get<ProgressDebugLogBLL>();
        public DynamicProgressBLL DynamicProgressBLL => Get<DynamicProgressBLL>();
        public StudyStatusLogBLL StudyStatusLogBLL => Get<StudyStatusLogBLL>();
        public MilepostBLL MilepostBLL => Get<MilepostBLL>();
        public TaskCoreBLL TaskCoreBLL => Get<TaskCoreBLL>();
        public StudyHistoryBLL StudyHistoryBLL => Get<StudyHistoryBLL>();

        // Flows, roles and powers
        public FlowBLL FlowBLL => Get<FlowBLL>();
        /// <summary>
        /// The flow classes in FlowBLL.cs declare no fields of their own, so a single shared
        /// instance of each can serve every caller; anything they keep per request must stay in
        /// locals.
        /// </summary>
        public FlowNodeBLL FlowNodeBLL => Get<FlowNodeBLL>();
        public FlowNodeUserBLL FlowNodeUserBLL => Get<FlowNodeUserBLL>();
        public FlowCategoryBLL FlowCategoryBLL => Get<FlowCategoryBLL>();
        public FlowConfigBLL FlowConfigBLL => Get<FlowConfigBLL>();
        public FlowConfigNodeBLL FlowConfigNodeBLL => Get<FlowConfigNodeBLL>();
        public FlowConfigNodeUserBLL FlowConfigNodeUserBLL => Get<FlowConfigNodeUserBLL>();
        public FlowRemindBLL FlowRemindBLL => Get<FlowRemindBLL>();
        public RoleBLL RoleBLL => Get<RoleBLL>();
        public RolePowerBLL RolePowerBLL => Get<RolePowerBLL>();
        public RoleFileCatalogBLL RoleFileCatalogBLL => Get<RoleFileCatalogBLL>();
        public PowerBLL PowerBLL => Get<PowerBLL>();
        public ActionHistoryBLL ActionHistoryBLL => Get<ActionHistoryBLL>();

        // ethics review, meetings, appointments, customizations
        public EthicConfigBLL EthicConfigBLL => Get<EthicConfigBLL>();
        public EthicConfigNodeBLL EthicConfigNodeBLL => Get<EthicConfigNodeBLL>();
        public EthicConfigOperateBLL EthicConfigOperateBLL => Get<EthicConfigOperateBLL>();
        /// <summary>
        /// Like every other property here, each ethic class is one instance for the whole process,
        /// so any state it holds is seen by all requests.
        /// </summary>
        public EthicCoreBLL EthicCoreBLL => Get<EthicCoreBLL>();
        public EthicFlowBLL EthicFlowBLL => Get<EthicFlowBLL>();
        public EthicProgressListBLL EthicProgressListBLL => Get<EthicProgressListBLL>();
        public MeetingBLL MeetingBLL => Get<MeetingBLL>();
        public AppointmentConfigBLL AppointmentConfigBLL => Get<AppointmentConfigBLL>();
        public AppointmentMainBLL AppointmentMainBLL => Get<AppointmentMainBLL>();
        public AppointmentItemBLL AppointmentItemBLL => Get<AppointmentItemBLL>();
        public CustomizedBLL CustomizedBLL => Get<CustomizedBLL>();

        // Running forms
        public FormTriggerBLL FormTriggerBLL => Get<FormTriggerBLL>();
        public FormTriggerStepBLL FormTriggerStepBLL => Get<FormTriggerStepBLL>();
        public FormTriggerActionBLL FormTriggerActionBLL => Get<FormTriggerActionBLL>();
        public FormTriggerActionParamBLL FormTriggerActionParamBLL => Get<FormTriggerActionParamBLL>();
        public DirTemplateBLL DirTemplateBLL => Get<DirTemplateBLL>();
        public DirTemplateEntryBLL DirTemplateEntryBLL => Get<DirTemplateEntryBLL>();
        public DirTemplateEntryRuleBLL DirTemplateEntryRuleBLL => Get<DirTemplateEntryRuleBLL>();
        public DirTemplateRefBLL DirTemplateRefBLL => Get<DirTemplateRefBLL>();
        /// <summary>
        /// DataQuery and DataExport are keyed by their own types like the *BLL classes; the naming
        /// does not affect the cache.
        /// </summary>
        public DataQuery DataQuery => Get<DataQuery>();
        public DataExport DataExport => Get<DataExport>();
        public DataExportSpecialBLL DataExportSpecialBLL => Get<DataExportSpecialBLL>();
        public ReportBLL ReportBLL => Get<ReportBLL>();
        public ReportDownloadTemplateBLL ReportDownloadTemplateBLL => Get<ReportDownloadTemplateBLL>();

        // drop-down lists, system callbacks, IGCP
        public ProgressRemindTaskBLL ProgressRemindTaskBLL => Get<ProgressRemindTaskBLL>();
        public VisitVersionBLL VisitVersionBLL => Get<VisitVersionBLL>();
        public AreaBLL AreaBLL => Get<AreaBLL>();
        public StepTypeBLL StepTypeBLL => Get<StepTypeBLL>();
        public ValueTypeBLL ValueTypeBLL => Get<ValueTypeBLL>();
        public FunctionBLL FunctionBLL => Get<FunctionBLL>();
        /// <summary>
        /// Adding a business class needs only a property here; the class must have a public
        /// parameterless constructor to meet Get's new() constraint.
        /// </summary>
        public CustomFunctionBLL CustomFunctionBLL => Get<CustomFunctionBLL>();
    }
}
