namespace Ixralia.Model.Common
{
    /// <summary>An entry of a drop-down: Value is the id, Text the name</summary>
    public class DataEntryVO
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public string Other { get; set; }
    }
}
