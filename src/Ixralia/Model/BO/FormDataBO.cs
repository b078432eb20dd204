namespace Ixralia.Model.BO
{
    /// <summary>表单数据查询</summary>
    public class FormDataBO : BaseBO
    {
    }
}
