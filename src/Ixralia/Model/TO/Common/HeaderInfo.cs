namespace Ixralia.Model.TO.Common
{
    /// <summary>What the request headers carry; read without login</summary>
    public class HeaderInfo
    {
        public string AppKey { get; set; }
        public string AccessToken { get; set; }
        /// <summary>Language of the caller, e.g. zh-CN</summary>
        public string LangKey { get; set; }
        public string Password { get; set; }
    }
}
