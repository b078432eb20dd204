using Newtonsoft.Json;

namespace Ixralia.Common.Tools.DataFormat
{
    /// <summary>JSON settings of the program</summary>
    public static class JsonFormat
    {
        /// <summary>Keeps the type names, so that what is read back has the type that was written</summary>
        public static readonly JsonSerializerSettings TypedSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
    }
}
