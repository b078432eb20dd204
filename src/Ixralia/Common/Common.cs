using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using Ixralia.Model;
using Ixralia.Model.Constant;

namespace Ixralia.Common
{
    /// <summary>Settings of the program</summary>
    public static class Config
    {
        /// <summary>
        /// A setting: the environment variable IXRALIA_{key} when set (start.sh uses it for ports
        /// and folders), else the appSetting of Web.config
        /// </summary>
        public static string Setting(string key)
        {
            return Environment.GetEnvironmentVariable("IXRALIA_" + key) ?? WebConfigurationManager.AppSettings[key];
        }

        /// <summary>The languages names are translated into: the setting Languages, comma-separated</summary>
        public static List<string> Languages => (Setting("Languages") ?? "zh-CN,en-US").Split(',').Select(l => l.Trim()).Where(l => l != "").ToList();

        /// <summary>The stored system configs (table SystemConfig)</summary>
        public static List<SystemConfig> ConfigList => Ixralia.DAL.SQLServerDAL.Query<SystemConfig>("SELECT * FROM SystemConfig");

        /// <summary>The enabled system config</summary>
        public static SystemConfig CurrentConfig => ConfigList.OrderBy(c => c.Id).FirstOrDefault(c => c.IsEnabled);
    }

    /// <summary>Log files under the Log folder of the web root, a subfolder per kind</summary>
    public static class Log
    {
        private static readonly object fileLock = new object();

        public static void Callback(string name, string text)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", name);
            lock (fileLock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("HH:mm:ss ") + text + Environment.NewLine);
            }
        }
    }

    /// <summary>Checks the password of the maintenance pages and calls</summary>
    public static class ApiIdentityVerification
    {
        public static bool CheckPassword(string password)
        {
            return !string.IsNullOrEmpty(password) && password == Config.Setting("ApiPassword");
        }

        /// <summary>Checks the password the request carries, in its header or query string</summary>
        public static bool CheckPassword()
        {
            var request = HttpContext.Current.Request;
            return CheckPassword(request.Headers[HeaderKey.Password] ?? request.QueryString["password"]);
        }
    }

    /// <summary>Copies properties between objects by name</summary>
    public static class ObjectHelper
    {
        public static T AutoMapping<T>(object src) where T : new()
        {
            T dst = new T();
            AutoMapping(src, dst);
            return dst;
        }

        /// <summary>Copies each readable property of src onto the writable property of dst with the same name and a fitting type</summary>
        public static void AutoMapping(object src, object dst)
        {
            if (src == null || dst == null)
                return;
            foreach (PropertyInfo srcProperty in src.GetType().GetProperties())
            {
                PropertyInfo dstProperty = dst.GetType().GetProperty(srcProperty.Name);
                if (dstProperty == null || !dstProperty.CanWrite || !srcProperty.CanRead || srcProperty.GetIndexParameters().Length > 0)
                    continue;
                object value = srcProperty.GetValue(src);
                if (value == null || dstProperty.PropertyType.IsInstanceOfType(value))
                {
                    if (value != null || !dstProperty.PropertyType.IsValueType)
                        dstProperty.SetValue(dst, value);
                }
                else
                {
                    Type target = Nullable.GetUnderlyingType(dstProperty.PropertyType) ?? dstProperty.PropertyType;
                    if (target.IsEnum && (value is string || value.GetType().IsPrimitive))
                        dstProperty.SetValue(dst, value is string s ? System.Enum.Parse(target, s) : System.Enum.ToObject(target, value));
                    else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                        dstProperty.SetValue(dst, Convert.ChangeType(value is System.Enum ? (object)Convert.ToInt32(value) : value, target));
                }
            }
        }
    }
}
