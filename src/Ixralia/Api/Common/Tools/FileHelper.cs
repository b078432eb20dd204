namespace Ixralia.Api.Common.Tools
{
    /// <summary>The web project's file helper, as its controllers name it</summary>
    public static class FileHelper
    {
        public static byte[] FileToBytes(string path)
        {
            return Ixralia.Common.Tools.FileHelper.FileToBytes(path);
        }
    }
}
