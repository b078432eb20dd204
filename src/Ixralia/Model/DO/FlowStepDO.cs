namespace Ixralia.Model.DO
{
    /// <summary>A user's step in a flow, with the flow's report and the node's order</summary>
    public class FlowStepDO
    {
        public string Id { get; set; }
        public string FlowId { get; set; }
        public string NodeId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string ReportId { get; set; }
        public int SortIndex { get; set; }
    }
}
