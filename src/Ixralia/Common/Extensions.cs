using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Ixralia.Common
{
    /// <summary>Extension methods the controllers call</summary>
    public static class Extensions
    {
        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>The MD5 of the UTF-8 text, as 32 lower-case hex digits</summary>
        public static string Md5By32(this string text)
        {
            using (var md5 = MD5.Create())
            {
                var hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }

        /// <summary>Copies the same-named properties of src onto dst</summary>
        public static void AutoMapping(this object src, object dst)
        {
            ObjectHelper.AutoMapping(src, dst);
        }

        /// <summary>The text, or an empty string for null</summary>
        public static string ToNullString(this object value)
        {
            return value?.ToString() ?? "";
        }
    }
}
