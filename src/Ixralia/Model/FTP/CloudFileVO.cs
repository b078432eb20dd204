namespace Ixralia.Model.FTP
{
    /// <summary>A file kept by the cloud file service</summary>
    public class CloudFileVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public string PreviewUrl { get; set; }
    }
}
