using System.Linq;
using Newtonsoft.Json.Linq;

namespace RCommon
{
    /// <summary>Extension methods on strings and JSON values the controllers call</summary>
    public static class StringExtend
    {
        /// <summary>Whether the text holds a value (not empty, "false", "0" or "null")</summary>
        public static bool istrue(this string value)
        {
            return !string.IsNullOrWhiteSpace(value) && !new[] { "false", "0", "null", "undefined" }.Contains(value.Trim().ToLower());
        }

        /// <summary>The text of the JSON node's field, "" when missing</summary>
        public static string nodeVal(this JToken token, string name)
        {
            return token?[name]?.ToString() ?? "";
        }
    }
}
