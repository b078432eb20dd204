/*
 * Rebuilds a tree of module configuration records from a JSON file. Run calls config, which reads
 * one line of JSON into a ModuleCopy tree and hands the root to insterModule. insterModule
 * switches on each node's type and copies the node's payload into a request object by reflection.
 * It then maps the request to a business object, saves it through the session's BLL, and recurses
 * into the children with the new id. Levels chain module, version, nav and item by writing that id
 * into ModuleId, VersionId or NavId, so each parent is saved before its children.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.DO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;

namespace Ixralia.Api.Controllers
{
    public class CopyController : BaseController
    {
        /// <summary>
        /// Loads the Ixralia.Model assembly by name and creates a ModuleRequest through reflection;
        /// with ignoreCase false the type name must match exactly, and CreateInstance returns null
        /// if no such type exists.
        /// </summary>
        protected object getModelObject(string Type)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("Ixralia.Model");

            return assembly.CreateInstance("Ixralia.Model.TO.Request.ModuleRequest",false);
        }
        /// <summary>
        /// Saves one node and then its children, depth first. Pid is the id of the parent saved
        /// just before; for example, a FormNavVO node under a version saved with id V gets
        /// VersionId = V.
        /// </summary>
        public void insterModule(Ixralia.Model.TO.Response.Config.ModuleCopy json, string Pid)
        {
            // Stays null for an unknown type, so the children of such a node are saved with a null
            // parent id.
            string savedId = null;
           switch (json.type)
            {
                case "ModuleVO":
                    Ixralia.Model.TO.Request.ModuleRequest request = new Ixralia.Model.TO.Request.ModuleRequest();
                    var moduleVO = json.ModuleVO;
                    // Copies every public property by name, so each property of the source must
                    // also exist on ModuleRequest, otherwise GetProperty returns null and SetValue
                    // throws. The source id is then cleared so the copy gets its own id.
                    foreach (System.Reflection.PropertyInfo p in moduleVO.GetType().GetProperties())
                    {
                        var value = moduleVO.GetType().GetProperty(p.Name).GetValue(moduleVO);
                        request.GetType().GetProperty(p.Name).SetValue(request, value);
                    }
                    request.Id = null;
                    // savedId is read back from the business object after Save, so children link
                    // to whatever id Save leaves in moduleBO.Id.
                    var moduleBO = MappingBaseBO<Ixralia.Model.BO.ModuleBO>(request);
                    mSession.ModuleBLL.Save(moduleBO);
                    savedId = moduleBO.Id;
                    break;
                case "ModuleVersionBO":
                    Ixralia.Model.TO.Request.ModuleVersionRequest versionRequest = new Ixralia.Model.TO.Request.ModuleVersionRequest();
                    var moduleVersionBO = json.ModuleVersionBO;
                    foreach (System.Reflection.PropertyInfo p in moduleVersionBO.GetType().GetProperties())
                    {
                        // Id and ParentId are skipped so the copy reuses neither the source id nor
                        // its old parent link; the new link comes from Pid below. Unlike the
                        // ModuleVO branch, properties that the request lacks are skipped instead
                        // of set.
                        if (p.Name == "Id" || p.Name == "ParentId")
                        {
                            continue;
                        }
                       
                        if (versionRequest.GetType().GetProperty(p.Name) != null)
                        {
                            var value = moduleVersionBO.GetType().GetProperty(p.Name).GetValue(moduleVersionBO);
                            versionRequest.GetType().GetProperty(p.Name).SetValue(versionRequest, value);
                        }
                    }
                    // Attaches the version to the module saved one level up.
                    versionRequest.ModuleId = Pid;
                    var versionBO = MappingBaseBO<Ixralia.Model.BO.ModuleVersionBO>(versionRequest);
                    mSession.VersionBLL.Save(versionBO);
                    savedId = versionBO.Id;
                    break;
                case "FormNavVO":
                    Ixralia.Model.TO.Request.FormNavRequest navRequest = new Ixralia.Model.TO.Request.FormNavRequest();
                    var formNavVO = json.FormNavVO;
                    foreach (System.Reflection.PropertyInfo p in formNavVO.GetType().GetProperties())
                    {
                        if (p.Name == "Id")
                        {
                            continue;
                        }
                        if (navRequest.GetType().GetProperty(p.Name) != null)
                        {
                            var value = formNavVO.GetType().GetProperty(p.Name).GetValue(formNavVO);
                            navRequest.GetType().GetProperty(p.Name).SetValue(navRequest, value);
                        }
                    }
                    // Attaches the nav to the version saved one level up.
                    navRequest.VersionId = Pid;
                    var navBO = MappingBaseBO<Ixralia.Model.BO.FormNavBO>(navRequest);
                    mSession.FormNavBLL.Save(navBO);
                    savedId = navBO.Id;
                    break;
                case "FormItemVO":
                    Ixralia.Model.TO.Request.FormItemRequest itemRequest = new Ixralia.Model.TO.Request.FormItemRequest();
                    var formItemVO = json.FormItemVO;
                    foreach (System.Reflection.PropertyInfo p in formItemVO.GetType().GetProperties())
                    {
                        // ItemDictionaryId is also left unset, so copied items carry no dictionary
                        // link from the source.
                        if (p.Name == "Id"|| p.Name == "ParentId" || p.Name == "ItemDictionaryId")
                        {
                            continue;
                        }
                        if (itemRequest.GetType().GetProperty(p.Name) != null)
                        {
                            var value = formItemVO.GetType().GetProperty(p.Name).GetValue(formItemVO);
                            itemRequest.GetType().GetProperty(p.Name).SetValue(itemRequest, value);
                        }
                    }
                    // Attaches the item to the nav saved one level up.
                    itemRequest.NavId = Pid;
                    var itemBO = MappingBaseBO<Ixralia.Model.BO.FormItemBO>(itemRequest);
                    mSession.FormItemBLL.Save(itemBO);
                    savedId = itemBO.Id;
                    break;
                default:
                    // An unknown type is only logged; nothing is saved, but its children are still
                    // visited below.
                    Console.WriteLine("Default case default");
                    break;
            }
            // Children must be non-null, since Count is read directly; an empty list ends the
            // recursion at this node.
            if (json.Children.Count > 0)
            {
                foreach (Ixralia.Model.TO.Response.Config.ModuleCopy  item in json.Children)
                {
                    // Each child receives this node's new id as its parent id.
                    insterModule(item, savedId);
                }
            }
        }

        /// <summary>
        /// Starts a copy at the root with no parent id; the ModuleVO branch never reads Pid, so a
        /// module root needs none.
        /// </summary>
        public void insterModule(Ixralia.Model.TO.Response.Config.ModuleCopy json)
        {
            insterModule(json,null);
        }
            public void config()
        {
            
            System.IO.StreamReader file =
          System.IO.File.OpenText(@"C:\1\config.json");
            Ixralia.Model.TO.Response.Config.ModuleCopy root;
            try
            {
                // Only the first line is read, so the whole JSON tree must sit on a single line;
                // the finally block closes the reader even when deserialisation throws.
                root = JsonConvert.DeserializeObject<Ixralia.Model.TO.Response.Config.ModuleCopy>(file.ReadLine());
            }
            finally
            {
                file.Close();
            }
            insterModule(root);
        }
        /// <summary>
        /// 新增
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ModuleVO>> Run(string id)
        {
            EntityResponse<ModuleVO> response = new EntityResponse<ModuleVO>();
            // The whole copy runs synchronously before the reply, and the response sent back is
            // empty because config produces no result.
            config();
            return CallbackData(response);
        }
    }
}
