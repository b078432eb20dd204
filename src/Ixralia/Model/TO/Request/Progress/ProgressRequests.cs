namespace Ixralia.Model.TO.Request.Progress
{
    /// <summary>运行操作：Id 为节点Id</summary>
    public class ProgressBaseRequest
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Remark { get; set; }
    }
}
