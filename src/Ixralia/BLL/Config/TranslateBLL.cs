using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>翻译: the names of the designer's objects in other languages, one row per object and language</summary>
    public class TranslateBLL : BaseBLL<TranslateVO, TranslateBo>
    {
        /// <summary>
        /// The texts to translate, one row per object and language (bo.Language, else every one of
        /// Config.Languages) with the stored translation where there is one: the nav bo.NavId and
        /// the objects on it where given, else the navs of bo.VersionId, else the modules
        /// </summary>
        public List<TranslateVO> GetTransLateList(TranslateBo bo)
        {
            string sql = !string.IsNullOrEmpty(bo.NavId)
                ? "SELECT Id, Name FROM FormNav WHERE Id = @NavId" + string.Concat(ConfigData.ChildTables("FormNav").Where(c => c[1] == "NavId")
                    .Select(c => $" UNION ALL SELECT Id, Name FROM [{c[0]}] WHERE NavId = @NavId"))
                : !string.IsNullOrEmpty(bo.VersionId) ? "SELECT Id, Name FROM FormNav WHERE VersionId = @VersionId ORDER BY SortIndex"
                : "SELECT Id, Name FROM Module ORDER BY SortIndex";
            var languages = string.IsNullOrEmpty(bo.Language) ? Config.Languages : new List<string> { bo.Language };
            var objects = SQLServerDAL.Query<TranslateVO>(sql, bo);
            var stored = SQLServerDAL.Query<TranslateVO>("SELECT * FROM Translate WHERE ObjectId IN @ids", new { ids = objects.Select(o => o.Id).ToList() })
                .ToDictionary(t => t.ObjectId + "|" + t.Language);
            return objects.SelectMany(o => languages.Select(l => stored.TryGetValue(o.Id + "|" + l, out var t)
                ? new TranslateVO { Id = t.Id, ObjectId = o.Id, Language = l, Name = t.Name, Text = o.Name }
                : new TranslateVO { ObjectId = o.Id, Language = l, Text = o.Name })).ToList();
        }

        /// <summary>Stores each translation (ObjectId, Language, Name), replacing the one stored; an empty Name removes it</summary>
        public bool UpdateTransLateList(List<TranslateVO> list)
        {
            int count = 0;
            foreach (var t in (list ?? new List<TranslateVO>()).Where(t => !string.IsNullOrEmpty(t.ObjectId) && !string.IsNullOrEmpty(t.Language)))
            {
                if (string.IsNullOrEmpty(t.Name))
                    SQLServerDAL.Execute("DELETE FROM Translate WHERE ObjectId = @ObjectId AND Language = @Language", t);
                else
                    SQLServerDAL.Execute("INSERT OR REPLACE INTO Translate (Id, ObjectId, Language, Name) VALUES (@Id, @ObjectId, @Language, @Name)",
                        new { Id = System.Guid.NewGuid().ToString(), t.ObjectId, t.Language, t.Name });
                count++;
            }
            return count > 0;
        }
    }
}
