using System;
using System.Collections.Concurrent;

namespace Ixralia.BLL.Factory
{
    public static class SessionFactory
    {
        /// <summary>The session of business classes that the controllers reach as mSession</summary>
        public static BLLSession SessionService { get; } = new BLLSession();
    }

    /// <summary>The business classes, each made on first use</summary>
    public class BLLSession
    {
        private readonly ConcurrentDictionary<Type, object> blls = new ConcurrentDictionary<Type, object>();

        private T Get<T>() where T : new()
        {
            return (T)blls.GetOrAdd(typeof(T), t => new T());
        }

        public QualityConfigBLL QualityConfigBLL => Get<QualityConfigBLL>();
        public QualityTaskBLL QualityTaskBLL => Get<QualityTaskBLL>();
        public QualityMonitorBLL QualityMonitorBLL => Get<QualityMonitorBLL>();
        public VisitBLL VisitBLL => Get<VisitBLL>();
        public RemindConfigBLL RemindConfigBLL => Get<RemindConfigBLL>();
        public StudyBLL StudyBLL => Get<StudyBLL>();
        public RoleUserBLL RoleUserBLL => Get<RoleUserBLL>();
        public ImHistoryBLL ImHistoryBLL => Get<ImHistoryBLL>();
        public DataOperate DataOperate => Get<DataOperate>();
        // Running forms
        public FormTriggerBLL FormTriggerBLL => Get<FormTriggerBLL>();
        public FormTriggerStepBLL FormTriggerStepBLL => Get<FormTriggerStepBLL>();
        public FormTriggerActionBLL FormTriggerActionBLL => Get<FormTriggerActionBLL>();
        public FormTriggerActionParamBLL FormTriggerActionParamBLL => Get<FormTriggerActionParamBLL>();
        public DirTemplateBLL DirTemplateBLL => Get<DirTemplateBLL>();
        public DirTemplateEntryBLL DirTemplateEntryBLL => Get<DirTemplateEntryBLL>();
        public DirTemplateEntryRuleBLL DirTemplateEntryRuleBLL => Get<DirTemplateEntryRuleBLL>();
        public DirTemplateRefBLL DirTemplateRefBLL => Get<DirTemplateRefBLL>();
    }
}
