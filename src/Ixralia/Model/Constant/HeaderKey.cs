namespace Ixralia.Model.Constant
{
    /// <summary>Names of the request headers the API reads</summary>
    public static class HeaderKey
    {
        public const string AppKey = "AppKey";
        public const string AccessToken = "AccessToken";
        public const string LangKey = "LangKey";
        public const string Password = "Password";
    }
}
