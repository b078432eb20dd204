/*
 * Builds and sends reminder mails. Fill loads the enabled template for a flag and puts each value
 * in place of its {key} in the title and content. Emails turns user ids into mail addresses
 * through the IAM user list, and Send chains the two into MailHelper. EthicDb gives the ethic code
 * a transaction wrapper, new GUID ids and a save-by-entity helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Ixralia.BLL.Factory;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>提醒邮件：按 Flag 取提醒模板，以 {键} 填入数值，发给 IAM 用户的邮箱</summary>
    public static class RemindMail
    {
        /// <summary>填好的标题与内容；模板不存在或未启用时为 null</summary>
        public static RemindConfigVO Fill(string flag, IDictionary<string, string> values)
        {
            // The template is read through the shared RemindConfigBLL instance; a missing or
            // disabled one stops here, before any value is used.
            var config = SessionFactory.SessionService.RemindConfigBLL.Get(flag, true);
            if (config == null || !config.IsEnabled)
                return null;
            // A null Title or Content becomes empty before the first replacement. With values
            // {name: Ann}, the title "Dear {name}" becomes "Dear Ann". A key with no placeholder
            // changes nothing.
            foreach (var v in values)
            {
                config.Title = (config.Title ?? "").Replace("{" + v.Key + "}", v.Value);
                config.Content = (config.Content ?? "").Replace("{" + v.Key + "}", v.Value);
            }
            return config;
        }

        public static List<string> Emails(IEnumerable<string> userIds)
        {
            // Null and empty ids are dropped and duplicates merged; with none left the IAM is not
            // called and an empty list is returned.
            var ids = userIds.Where(i => !string.IsNullOrEmpty(i)).Distinct().ToArray();
            return ids.Length == 0 ? new List<string>() : ExtensionData.GetUserList(ids, false).Select(u => u.Email).ToList();
        }

        public static bool Send(string flag, IEnumerable<string> userIds, IDictionary<string, string> values)
        {
            var mail = Fill(flag, values);
            // False when no enabled template exists or when MailHelper reports failure; addresses
            // are looked up only after a template is found, because && stops early.
            return mail != null && MailHelper.Send(Emails(userIds), mail.Title, mail.Content);
        }
    }

    /// <summary>伦理、会议、预约各表的查询</summary>
    internal static class EthicDb
    {
        /// <summary>在一个事务中执行 work，其为 false 时回滚</summary>
        public static bool Tx(Func<IDbConnection, IDbTransaction, bool> work)
        {
            using (var db = SQLServerDAL.Open())
            using (var tx = db.BeginTransaction())
            {
                // Returning without Commit leaves the transaction to be disposed by the using
                // block, which rolls it back.
                if (!work(db, tx))
                    return false;
                tx.Commit();
                return true;
            }
        }

        public static string Id() => Guid.NewGuid().ToString();

        /// <summary>Inserts or updates the entity on its table</summary>
        public static bool Store<T>(T vo) where T : class => new DAL.Base.BaseDAL<T>().Save(vo) > 0;
    }
}
