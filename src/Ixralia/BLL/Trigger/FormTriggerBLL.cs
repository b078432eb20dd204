/*
 * A generic base shared by the four levels of a form's trigger tree (trigger, step, action, action
 * parameter). Each subclass names the column that links its rows to the parent. New rows get the
 * next sort number among their siblings, and saves and deletes report 1 or 0. FormTriggerBLL also
 * evaluates a form's enabled triggers against submitted values, folding each trigger's steps left
 * to right.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dapper;
using Ixralia.DAL;
using Ixralia.DAL.Common;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Trigger;
using Ixralia.Model.VO.Trigger;

namespace Ixralia.BLL
{
    /// <summary>
    /// The create-or-update, delete and paged query of one level of the trigger tree; the rows
    /// of a level hang under the parent named by ParentColumn, numbered in order
    /// </summary>
    public abstract class FormTriggerLevelBLL<TVO, TBO> : BaseBLL<TVO, TBO> where TVO : class, new() where TBO : BaseBO
    {
        /// <summary>
        /// Serves both as the property name read from TBO by reflection and as the column name in
        /// SiblingIds.
        /// </summary>
        protected abstract string ParentColumn { get; }

        public int CreateOrUpdate(TBO bo)
        {
            var sortIndex = typeof(TBO).GetProperty("SortIndex");
            // Only new rows (empty Id) whose SortIndex is still 0 are numbered, and only when TBO
            // has an int SortIndex. Example: a parent that already has three rows gives 4. A null
            // parent id matches no rows through = @parentId, so the row gets 1. The number is the
            // sibling count plus one, not the largest SortIndex plus one.
            if (string.IsNullOrEmpty(bo.Id) && sortIndex != null && (int)sortIndex.GetValue(bo) == 0)
                sortIndex.SetValue(bo, SiblingIds((string)typeof(TBO).GetProperty(ParentColumn).GetValue(bo)).Count + 1);
            return Save(bo) ? 1 : 0;
        }

        public new int Delete(string id)
        {
            return base.Delete(id) ? 1 : 0;
        }

        /// <summary>
        /// bo.PageInfo must not be null; RowCount is read after GetList has run with it.
        /// </summary>
        public List<TVO> QueryList(TBO bo, out int totalCount)
        {
            var list = GetList(bo);
            totalCount = bo.PageInfo.RowCount;
            return list;
        }

        public TVO QueryOne(string id)
        {
            return Get(id);
        }

        private List<string> SiblingIds(string parentId)
        {
            // The table name comes from TableInfo and the column from ParentColumn, both in
            // brackets; the parent id goes in as a parameter.
            return SQLServerDAL.Query<string>($"SELECT Id FROM [{TableInfo.Of(typeof(TVO)).Name}] WHERE [{ParentColumn}] = @parentId ORDER BY SortIndex, rowid", new { parentId });
        }
    }

    /// <summary>表单触发器</summary>
    public class FormTriggerBLL : FormTriggerLevelBLL<FormTriggerVO, TriggerBO>
    {
        protected override string ParentColumn => "NavId";

        /// <summary>
        /// Evaluates the enabled triggers of the form on the submitted values (item id -> value):
        /// the steps in order, each joined to the result before it by its Logic. Trigger id -> whether it holds.
        /// </summary>
        public Dictionary<string, bool> Execute(string navId, IDictionary<string, string> values)
        {
            // Both queries share one connection, which is closed when the using block ends.
            using (var connection = SQLServerDAL.Open())
            {
                // Triggers that are not enabled get no entry in the result.
                var triggers = connection.Query<FormTriggerVO>("SELECT * FROM FormTrigger WHERE NavId = @navId AND IsEnabled = 1 ORDER BY rowid", new { navId });
                // Steps for every trigger of the form are loaded once, in SortIndex then rowid
                // order, and split per trigger below.
                var steps = connection.Query<FormTriggerStepVO>("SELECT s.* FROM FormTriggerStep s JOIN FormTrigger t ON t.Id = s.TriggerId WHERE t.NavId = @navId ORDER BY s.SortIndex, s.rowid", new { navId }).ToList();
                var result = new Dictionary<string, bool>();
                foreach (var trigger in triggers)
                {
                    // Stays null until the first step, so the first step's Logic is never used.
                    bool? holds = null;
                    foreach (var step in steps.Where(s => s.TriggerId == trigger.Id))
                    {
                        // An item with no submitted value leaves value null, which Test treats as
                        // "".
                        values.TryGetValue(step.ItemId ?? "", out string value);
                        bool test = Test(value, step.Operator, step.Value);
                        // The fold runs strictly left to right with no precedence, and any Logic
                        // other than "Or" (case-insensitive) means And. Example: tests true,
                        // false, true with logics -, Or, And give (true || false) && true = true.
                        holds = holds == null ? test : string.Equals(step.Logic, "Or", StringComparison.OrdinalIgnoreCase) ? holds.Value || test : holds.Value && test;
                    }
                    // A trigger with no steps is false.
                    result[trigger.Id] = holds ?? false;
                }
                return result;
            }
        }

        private static bool Test(string value, string op, string expected)
        {
            value = value ?? "";
            expected = expected ?? "";
            // The non-short-circuit & runs both TryParse calls, so both numbers are definitely
            // assigned for the next line. Parsing uses the invariant culture; "" never parses.
            bool bothNumbers = decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal valueNumber) & decimal.TryParse(expected, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal expectedNumber);
            // When both sides are numbers they compare by value, otherwise ordinally as text: "10"
            // vs "9" is greater as numbers but less as text.
            int compare = bothNumbers ? valueNumber.CompareTo(expectedNumber) : string.CompareOrdinal(value, expected);
            // A null operator means "==", and names match in any letter case.
            switch ((op ?? "==").ToLowerInvariant())
            {
                case "==": return compare == 0;
                case "!=": return compare != 0;
                case ">": return compare > 0;
                case ">=": return compare >= 0;
                case "<": return compare < 0;
                case "<=": return compare <= 0;
                // Ordinal and case-sensitive. Like "empty" and "notempty", it ignores the numeric
                // comparison.
                case "contains": return value.Contains(expected);
                case "empty": return value.Length == 0;
                case "notempty": return value.Length > 0;
                // The exception leaves Execute, so one bad operator fails the whole form.
                default: throw new ArgumentException("Unknown operator: " + op);
            }
        }
    }

    /// <summary>触发器步骤</summary>
    public class FormTriggerStepBLL : FormTriggerLevelBLL<FormTriggerStepVO, TriggerStepBO>
    {
        /// <summary>
        /// Steps hang under a trigger.
        /// </summary>
        protected override string ParentColumn => "TriggerId";
    }

    /// <summary>触发器执行动作</summary>
    public class FormTriggerActionBLL : FormTriggerLevelBLL<FormTriggerActionVO, TriggerActionBO>
    {
        /// <summary>
        /// Actions also hang under a trigger, so they are numbered apart from its steps because
        /// they sit in a different table.
        /// </summary>
        protected override string ParentColumn => "TriggerId";
    }

    /// <summary>触发器动作参数</summary>
    public class FormTriggerActionParamBLL : FormTriggerLevelBLL<FormTriggerActionParamVO, TriggerActionParamBO>
    {
        /// <summary>
        /// Parameters hang under an action.
        /// </summary>
        protected override string ParentColumn => "ActionId";
    }
}
