/*
 * Describes form triggers across VO, BO, request and response types. A trigger belongs to a study
 * and to one form nav. Its steps test form items with an operator and are joined by And/Or. Its
 * actions act on a target item, and each action has name/value parameters. Steps and actions hang
 * off TriggerId, parameters hang off ActionId, and each of the three carries a SortIndex. The BO
 * classes repeat the fields on BaseBO. The request types add PageIndex and PageSize so one type
 * serves both save and list calls. The responses return either a list with TotalCount or a single
 * record.
 */
using System.Collections.Generic;
using Ixralia.Model.VO.Trigger;

namespace Ixralia.Model.VO.Trigger
{
    /// <summary>表单触发器：条件（步骤）成立时执行其动作</summary>
    public class FormTriggerVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        /// <summary>所属表单（FormNav）</summary>
        public string NavId { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>触发器步骤：一个条件，Logic（And/Or）与前面步骤的结果相连</summary>
    public class FormTriggerStepVO
    {
        public string Id { get; set; }
        public string TriggerId { get; set; }
        /// <summary>条件所看的表单元素（FormItem）</summary>
        public string ItemId { get; set; }
        /// <summary>==, !=, &gt;, &gt;=, &lt;, &lt;=, contains, empty, notempty</summary>
        public string Operator { get; set; }
        public string Value { get; set; }
        /// <summary>And 或 Or</summary>
        public string Logic { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>触发器执行动作</summary>
    public class FormTriggerActionVO
    {
        public string Id { get; set; }
        public string TriggerId { get; set; }
        public string Name { get; set; }
        /// <summary>动作类型，如 Show、Hide、SetValue</summary>
        public string ActionType { get; set; }
        /// <summary>动作作用的表单元素</summary>
        public string TargetItemId { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>触发器动作参数</summary>
    public class FormTriggerActionParamVO
    {
        public string Id { get; set; }
        /// <summary>
        /// Points at FormTriggerActionVO.Id, not at the trigger, so a trigger's parameters are
        /// reached only through its actions.
        /// </summary>
        public string ActionId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }
}

namespace Ixralia.Model.BO.Trigger
{
    public class TriggerBO : BaseBO
    {
        public string NavId { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public string Remark { get; set; }
    }

    public class TriggerStepBO : BaseBO
    {
        public string TriggerId { get; set; }
        public string ItemId { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
        public string Logic { get; set; }
        public int SortIndex { get; set; }
    }

    public class TriggerActionBO : BaseBO
    {
        public string TriggerId { get; set; }
        public string Name { get; set; }
        public string ActionType { get; set; }
        public string TargetItemId { get; set; }
        public int SortIndex { get; set; }
    }

    public class TriggerActionParamBO : BaseBO
    {
        public string ActionId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }
}

namespace Ixralia.Model.TO.Request.Trigger
{
    /// <summary>触发器；列表查询时按 NavId 过滤、按 Name 搜索</summary>
    public class TriggerRequset : FormTriggerVO
    {
        /// <summary>
        /// Paging inputs for list calls. On save, the inherited fields carry the record itself. On
        /// a list query, NavId and Name act as the filter and the search term.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>触发器步骤；列表查询时按 TriggerId 过滤</summary>
    public class TriggerStepRequset : FormTriggerStepVO
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>触发器执行动作；列表查询时按 TriggerId 过滤</summary>
    public class TriggerActionRequset : FormTriggerActionVO
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>触发器动作参数；列表查询时按 ActionId 过滤</summary>
    public class TriggerActionParamRequset : FormTriggerActionParamVO
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}

namespace Ixralia.Model.TO.Response.Trigger
{
    public class TriggerResponse
    {
        public List<FormTriggerVO> List { get; set; }
        /// <summary>
        /// Returned beside the list so a client can work out the number of pages together with the
        /// PageSize it sent.
        /// </summary>
        public int TotalCount { get; set; }
    }

    public class TriggerOneResponse
    {
        /// <summary>
        /// Each entity has its own single-record response with a differently named property
        /// (TriggerItem, TriggerStepItem, TriggerActionItem, TriggerActionParamItem), so a client
        /// must read the property that matches the call.
        /// </summary>
        public FormTriggerVO TriggerItem { get; set; }
    }

    public class TriggerStepResponse
    {
        public List<FormTriggerStepVO> List { get; set; }
        public int TotalCount { get; set; }
    }

    public class TriggerStepOneResponse
    {
        public FormTriggerStepVO TriggerStepItem { get; set; }
    }

    public class TriggerActionResponse
    {
        public List<FormTriggerActionVO> List { get; set; }
        public int TotalCount { get; set; }
    }

    public class TriggerActionOneResponse
    {
        public FormTriggerActionVO TriggerActionItem { get; set; }
    }

    public class TriggerActionParamResponse
    {
        public List<FormTriggerActionParamVO> List { get; set; }
        public int TotalCount { get; set; }
    }

    public class TriggerActionParamOneResponse
    {
        public FormTriggerActionParamVO TriggerActionParamItem { get; set; }
    }
}
