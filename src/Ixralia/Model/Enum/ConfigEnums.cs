/*
 * Enums for the combined query and for sort moves; each has a member at 0, so an unset value means
 * All, Name or Before respectively.
 */
namespace Ixralia.Model.Enum
{
    /// <summary>综合查询的对象类型</summary>
    public enum QueryType
    {
        All = 0,
        FormNav = 1,
        FormItem = 2,
        FormGrid = 3,
        Module = 4,
        ItemDictionary = 5
    }

    /// <summary>综合查询匹配的字段</summary>
    public enum QueryFlag
    {
        /// <summary>名称</summary>
        Name = 0,
        /// <summary>标识（表单的表名）</summary>
        Flag = 1
    }

    /// <summary>排序移动：移到目标之前或之后</summary>
    public enum ShiftType
    {
        Before = 0,
        After = 1
    }
}
