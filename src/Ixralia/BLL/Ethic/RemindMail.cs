using System.Collections.Generic;
using System.Linq;
using Ixralia.BLL.Factory;
using Ixralia.Common;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>提醒邮件：按 Flag 取提醒模板，以 {键} 填入数值，发给 IAM 用户的邮箱</summary>
    public static class RemindMail
    {
        /// <summary>填好的标题与内容；模板不存在或未启用时为 null</summary>
        public static RemindConfigVO Fill(string flag, IDictionary<string, string> values)
        {
            var config = SessionFactory.SessionService.RemindConfigBLL.Get(flag, true);
            if (config == null || !config.IsEnabled)
                return null;
            foreach (var v in values)
            {
                config.Title = (config.Title ?? "").Replace("{" + v.Key + "}", v.Value ?? "");
                config.Content = (config.Content ?? "").Replace("{" + v.Key + "}", v.Value ?? "");
            }
            return config;
        }

        /// <summary>用户的邮箱</summary>
        public static List<string> Emails(IEnumerable<string> userIds)
        {
            var ids = userIds.Where(i => !string.IsNullOrEmpty(i)).Distinct().ToArray();
            return ids.Length == 0 ? new List<string>() : ExtensionData.GetUserList(ids, false).Select(u => u.Email).Where(e => !string.IsNullOrEmpty(e)).ToList();
        }

        /// <summary>按模板给用户发一封邮件</summary>
        public static bool Send(string flag, IEnumerable<string> userIds, IDictionary<string, string> values)
        {
            var mail = Fill(flag, values);
            return mail != null && MailHelper.Send(Emails(userIds), mail.Title, mail.Content);
        }
    }
}
