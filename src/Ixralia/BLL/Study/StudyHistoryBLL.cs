/*
 * Brings imported StudyHistory rows into the live tables and reports on studies. Page-based calls
 * either create a Study for each history row without one and link it back, or copy row fields onto
 * studies already linked. Other calls grant roles to accounts named in the rows and fold rows that
 * share a Code into one. A filtered study overview feeds both a paged query and an xlsx export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixralia.Common.Utility;
using Ixralia.IBLL;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Study;
using Ixralia.Model.BO.Util;
using Ixralia.Model.TO.Response.Role;
using Ixralia.Model.VO.Study;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>历史项目与项目概况</summary>
    public class StudyHistoryBLL : BaseBLL<StudyHistoryVO, BaseBO>, IStudyHistoryBLL
    {
        /// <summary>The page of all history rows, those with a study or without</summary>
        private List<StudyHistoryVO> Rows(BaseBO bo, bool withStudy)
        {
            // Paging is applied to all rows before the StudyId filter, so a page can hold fewer
            // rows than PageSize. withStudy true keeps the rows that have a StudyId; false keeps
            // the rows that lack one.
            return SQLServerDAL.Query<StudyHistoryVO>("SELECT * FROM StudyHistory ORDER BY rowid").Page(bo.PageInfo).Where(r => string.IsNullOrEmpty(r.StudyId) != withStudy).ToList();
        }

        /// <summary>A study per row of the page that has none</summary>
        public int CreateStudies(FormDataBO bo)
        {
            // Counts history rows that were linked; the Study inserts are not part of the count.
            int count = 0;
            foreach (var row in Rows(bo, false))
            {
                // The new id is set on the row itself so that both statements below bind the same
                // @StudyId.
                row.StudyId = Guid.NewGuid().ToString();
                SQLServerDAL.Execute("INSERT INTO Study (Id, Name, Code, Department, Status, Stage) VALUES (@StudyId, @Name, @Code, @Department, @Status, @Stage)", row);
                // If this update changes no row, the Study inserted above stays, and the count
                // does not grow.
                count += SQLServerDAL.Execute("UPDATE StudyHistory SET StudyId = @StudyId WHERE Id = @Id", row);
            }
            return count;
        }

        /// <summary>Copies the rows of the page onto their studies</summary>
        public int SynCtdms(FormDataBO bo)
        {
            // Sums the Study rows updated. A row whose StudyId matches no study adds 0.
            return Rows(bo, true).Sum(row => SQLServerDAL.Execute(
                "UPDATE Study SET Name = @Name, Code = @Code, Department = @Department, Status = @Status, Stage = @Stage WHERE Id = @StudyId", row));
        }

        public StudyHistoryVO GetStudyHistoryById(string studyId)
        {
            // The argument is matched against both the linked StudyId and the history row's own
            // Id.
            return SQLServerDAL.First<StudyHistoryVO>("SELECT * FROM StudyHistory WHERE StudyId = @studyId OR Id = @studyId", new { studyId });
        }

        /// <summary>Gives the rows' accounts their roles; the count given</summary>
        public int MergeAccount()
        {
            // Only rows with user, study and role all non-empty; DISTINCT removes repeated
            // triples.
            var roles = SQLServerDAL.Query<AccountRoleResponse>("SELECT DISTINCT UserId, StudyId, RoleId FROM StudyHistory WHERE IFNULL(UserId, '') <> '' AND IFNULL(RoleId, '') <> '' AND IFNULL(StudyId, '') <> ''");
            // Nothing is inserted when the user already has any RoleUser row for the study,
            // whatever its role. If the history lists two roles for one user in one study, only
            // the first one inserted takes effect. Each Execute adds 1 or 0 to the sum.
            return roles.Sum(r => SQLServerDAL.Execute("INSERT INTO RoleUser (Id, UserId, StudyId, RoleId) SELECT @Id, @UserId, @StudyId, @RoleId WHERE NOT EXISTS (SELECT 1 FROM RoleUser WHERE UserId = @UserId AND StudyId = @StudyId)",
                new { Id = Guid.NewGuid().ToString(), r.UserId, r.StudyId, r.RoleId }));
        }

        /// <summary>Merges rows of one code into the first; the count removed</summary>
        public int MergeStudyHistoryData()
        {
            int count = 0;
            // Rows are ordered by rowid, so the first of each group is the earliest one. Groups
            // with a single row are skipped.
            foreach (var group in SQLServerDAL.Query<StudyHistoryVO>("SELECT * FROM StudyHistory WHERE IFNULL(Code, '') <> '' ORDER BY rowid").GroupBy(r => r.Code).Where(g => g.Count() > 1))
            {
                var first = group.First();
                foreach (var other in group.Skip(1))
                {
                    // Only string properties that are empty on the first row are filled, and the
                    // first row fills as the loop goes, so earlier rows win. Example: Name "",
                    // "A", "B" across three rows gives "A". Non-string properties keep the first
                    // row's values.
                    foreach (var p in typeof(StudyHistoryVO).GetProperties().Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty((string)p.GetValue(first))))
                        p.SetValue(first, p.GetValue(other));
                    // The count adds up what dal.Delete returns for each row folded in.
                    count += dal.Delete(other.Id);
                }
                // The merged first row is saved once, after its whole group.
                dal.Save(first);
            }
            return count;
        }

        /// <summary>
        /// A null keyword gives the pattern "%%", which matches any non-null name or code. A null
        /// department or status skips that filter. The count columns take top-level progresses,
        /// those with running status 2, and milepost events.
        /// </summary>
        private List<StudyOverViewVO> OverView(StudyExportQueryBO bo)
        {
            return SQLServerDAL.Query<StudyOverViewVO>(
                "SELECT s.Id StudyId, s.Code, s.Name, s.Department, IFNULL(s.Status, 0) Status, IFNULL(s.Stage, 0) Stage, " +
                "(SELECT COUNT(*) FROM Progress p WHERE p.StudyId = s.Id AND IFNULL(p.MainId, '') = '') ProgressCount, " +
                "(SELECT COUNT(*) FROM Progress p JOIN ProgressRunning r ON r.Id = p.Id WHERE p.StudyId = s.Id AND IFNULL(p.MainId, '') = '' AND r.Status = 2) DoneCount, " +
                "(SELECT COUNT(*) FROM MilepostEvent m WHERE m.StudyId = s.Id) MilepostCount FROM Study s " +
                "WHERE IFNULL(s.IsDeleted, 0) = 0 AND (s.Name LIKE @keyword OR s.Code LIKE @keyword) AND (IFNULL(@Department, '') = '' OR s.Department = @Department) AND (@Status IS NULL OR s.Status = @Status) ORDER BY s.rowid",
                new { keyword = "%" + bo.Keyword + "%", bo.Department, Status = (int?)bo.Status });
        }

        /// <summary>
        /// The full list is built first and then paged; totalCount takes page.RowCount afterwards.
        /// </summary>
        public List<StudyOverViewVO> QueryStudyOverView(StudyExportQueryBO bo, ref int totalCount, int pageIndex, int pageSize)
        {
            var page = new PageInfo { PageIndex = pageIndex, PageSize = pageSize };
            var list = OverView(bo).Page(page);
            totalCount = page.RowCount;
            return list;
        }

        /// <summary>Writes the overview to an xlsx file in the temp folder; its path</summary>
        public string WriteExcel(StudyExportQueryBO bo)
        {
            // Each row's eight cells follow the header order of the next line; Status and Stage
            // are written as text.
            var rows = OverView(bo).Select(s => (IList<object>)new object[] { s.Code, s.Name, s.Department, s.Status.ToString(), s.Stage.ToString(), s.ProgressCount, s.DoneCount, s.MilepostCount });
            byte[] data = ExcelHelper.ToXlsx("StudyOverView", new[] { "Code", "Name", "Department", "Status", "Stage", "Progress", "Done", "Milepost" }, rows);
            // The millisecond timestamp keeps names apart between calls made in different
            // milliseconds. The file is left in the temp folder for the caller.
            string path = Path.Combine(Path.GetTempPath(), "StudyOverView_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xlsx");
            File.WriteAllBytes(path, data);
            return path;
        }
    }
}
