/*
 * Creates a document-store folder for a study and one subfolder for each main-flow node of the
 * study, then records each subfolder's node id in StudyFileCategory. Existing category rows are
 * matched by ProgressId, so a rerun keeps each category's Id and new categories get a fresh one.
 */
using System;
using System.Linq;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.VO.Progress;
using Ixralia.DAL;

namespace Ixralia.BLL.Form.FormLogic
{
    /// <summary>项目文件库（Alfresco）：项目一个文件夹，每节点一个分类</summary>
    public static class AlfrescoStudyLibrary
    {
        /// <summary>The folder under the parent, made when missing</summary>
        private static string EnsureFolder(string parentId, string name)
        {
            // Posts a folder entry under parentId and returns the id from the response's entry
            // object, which becomes the parent for the next level.
            return (string)ExtensionAPI.AlfrescoApi.Send("POST", parentId, new { name, nodeType = "cm:folder" })["entry"]["id"];
        }

        /// <summary>Makes the study's folders, keeping their node ids</summary>
        public static bool InitStudyFileCategory(BaseBO bo)
        {
            string name = SQLServerDAL.Scalar<string>("SELECT Name FROM Study WHERE Id = @StudyId", bo);
            if (name == null)
                return false;
            string root = EnsureFolder("-root-", name + " (" + bo.StudyId + ")");
            var dal = new BaseDAL<StudyFileCategoryVO>();
            var old = SQLServerDAL.Query<StudyFileCategoryVO>("SELECT * FROM StudyFileCategory WHERE StudyId = @StudyId", bo);
            foreach (var node in ProgressBLL.Nodes(bo.StudyId, "", 0, ""))
                dal.Save(new StudyFileCategoryVO
                {
                    Id = old.FirstOrDefault(c => c.ProgressId == node.Id)?.Id ?? Guid.NewGuid().ToString(),
                    StudyId = bo.StudyId, ProgressId = node.Id, Name = node.Name, NodeId = EnsureFolder(root, node.Name)
                });
            return true;
        }
    }
}
