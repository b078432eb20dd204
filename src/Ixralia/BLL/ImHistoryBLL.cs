using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.App.BO.Contact;
using Ixralia.Model.App.Response.Contact;

namespace Ixralia.BLL
{
    /// <summary>聊天记录</summary>
    public class ImHistoryBLL
    {
        private readonly BaseDAL<ImHistoryVO> dal = new BaseDAL<ImHistoryVO>();

        public bool SaveImHistory(SaveImHistoryBO bo)
        {
            var vo = ObjectHelper.AutoMapping<ImHistoryVO>(bo);
            vo.Id = Guid.NewGuid().ToString();
            vo.CreateTime = DateTime.Now;
            return dal.Save(vo) > 0;
        }

        /// <summary>The messages between the user and the contact, oldest first; one page of them when PageSize &gt; 0</summary>
        public List<ImHistoryVO> GetImHistory(GetImHistoryBO bo)
        {
            string sql = "SELECT * FROM ImHistory WHERE (FromUserId = @UserId AND ToUserId = @ContactId) OR (FromUserId = @ContactId AND ToUserId = @UserId) ORDER BY CreateTime, rowid";
            if (bo.PageSize > 0)
                sql += " LIMIT @PageSize OFFSET @Offset";
            using (var connection = SQLServerDAL.Open())
                return connection.Query<ImHistoryVO>(sql, new { bo.UserId, bo.ContactId, bo.PageSize, Offset = (Math.Max(bo.PageIndex, 1) - 1) * bo.PageSize }).ToList();
        }
    }

    /// <summary>Operations that span the program and the outside services</summary>
    public partial class DataOperate
    {
        /// <summary>Registers a CRA: the user with the IAM, and the CRA role in the study here</summary>
        public bool RegisterCRA(Model.TO.Common.HeaderInfo header, Model.TO.Request.TenantUserCTMSRequest request)
        {
            string userId = AccountApi.Register(request);
            if (userId == null)
                return false;
            using (var connection = SQLServerDAL.Open())
                return connection.Execute("INSERT INTO RoleUser (Id, UserId, StudyId, RoleId) SELECT @Id, @userId, @StudyId, Id FROM Role WHERE Name = 'CRA'",
                    new { Id = Guid.NewGuid().ToString(), userId, request.StudyId }) > 0;
        }
    }
}
