/*
 * Visit status with explicit numbers; an unset value reads as Planned.
 */
namespace Ixralia.Model.Enum
{
    /// <summary>访视状态</summary>
    public enum VisitStatus
    {
        Planned = 0,
        Done = 1,
        Missed = 2
    }
}
