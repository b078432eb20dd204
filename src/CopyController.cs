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
        protected object getModelObject(string Type)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("Ixralia.Model");

            object obj = assembly.CreateInstance("Ixralia.Model.TO.Request.ModuleRequest",false);

            return obj;
        }
        /// <summary>
        /// Recursive copy of one node and its subtree. Pid is the storage id of the already saved
        /// parent copy, and a child is only saved after its parent, so the parent id always exists
        /// when the child's link is set.
        /// </summary>
        public void insterModule(Ixralia.Model.TO.Response.Config.ModuleCopy json, string Pid)
        {
            // Becomes the parent id for this node's children. For an unrecognised type nothing is
            // saved and it stays null, so the children are saved with a null parent link.
            string Pid2 = null;
            string type = json.type;
           switch (type)
            {
                case "ModuleVO":
                    Ixralia.Model.TO.Request.ModuleRequest request = new Ixralia.Model.TO.Request.ModuleRequest();
                    var ModuleVO = json.ModuleVO;
                    // Copies every public property by name, so each property of the source must
                    // also exist on ModuleRequest, otherwise GetProperty returns null and SetValue
                    // throws. The source id is then cleared so the copy gets its own id.
                    foreach (System.Reflection.PropertyInfo p in ModuleVO.GetType().GetProperties())
                    {
                        var _value = ModuleVO.GetType().GetProperty(p.Name).GetValue(ModuleVO);
                        request.GetType().GetProperty(p.Name).SetValue(request, _value);
                    }
                    request.Id = null;
                    var result = MappingBaseBO<Ixralia.Model.BO.ModuleBO>(request);
                    mSession.ModuleBLL.Save(result);
                    Pid2 = result.Id;
                    break;
                case "ModuleVersionBO":
                    Ixralia.Model.TO.Request.ModuleVersionRequest requestMV = new Ixralia.Model.TO.Request.ModuleVersionRequest();
                    var ModuleVerionBO = json.ModuleVersionBO;
                    foreach (System.Reflection.PropertyInfo p in ModuleVerionBO.GetType().GetProperties())
                    {
                        // The source id and parent link are skipped so the copy gets its own id
                        // and hangs under the new module instead of the original one.
                        if (p.Name == "Id" || p.Name == "ParentId")
                        {
                            continue;
                        }
                       
                        // Only properties present on both types are copied; extras on the source
                        // are ignored.
                        if (requestMV.GetType().GetProperty(p.Name) != null)
                        {
                            var _value = ModuleVerionBO.GetType().GetProperty(p.Name).GetValue(ModuleVerionBO);
                            requestMV.GetType().GetProperty(p.Name).SetValue(requestMV, _value);
                        }
                    }
                    // Set after the copy loop so a copied value cannot overwrite the link to the
                    // new parent.
                    requestMV.ModuleId = Pid;
                    var resultMV = MappingBaseBO<Ixralia.Model.BO.ModuleVersionBO>(requestMV);
                    mSession.VersionBLL.Save(resultMV);
                    Pid2 = resultMV.Id;
                    break;
                case "FormNavVO":
                    Ixralia.Model.TO.Request.FormNavRequest requestFN = new Ixralia.Model.TO.Request.FormNavRequest();
                    var FormNavVO = json.FormNavVO;
                    foreach (System.Reflection.PropertyInfo p in FormNavVO.GetType().GetProperties())
                    {
                        if (p.Name == "Id")
                        {
                            continue;
                        }
                        if (requestFN.GetType().GetProperty(p.Name) != null)
                        {
                            var _value = FormNavVO.GetType().GetProperty(p.Name).GetValue(FormNavVO);
                            requestFN.GetType().GetProperty(p.Name).SetValue(requestFN, _value);
                        }
                    }
                    // Links the section to the version copy saved one level up.
                    requestFN.VersionId = Pid;
                    var resultFN = MappingBaseBO<Ixralia.Model.BO.FormNavBO>(requestFN);
                    mSession.FormNavBLL.Save(resultFN);
                    Pid2 = resultFN.Id;
                    break;
                case "FormItemVO":
                    Ixralia.Model.TO.Request.FormItemRequest requestFI = new Ixralia.Model.TO.Request.FormItemRequest();
                    var formItemVO = json.FormItemVO;
                    foreach (System.Reflection.PropertyInfo p in formItemVO.GetType().GetProperties())
                    {
                        // The dictionary link is not carried over along with the id and parent
                        // link.
                        if (p.Name == "Id"|| p.Name == "ParentId" || p.Name == "ItemDictionaryId")
                        {
                            continue;
                        }
                        if (requestFI.GetType().GetProperty(p.Name) != null)
                        {
                            var _value = formItemVO.GetType().GetProperty(p.Name).GetValue(formItemVO);
                            requestFI.GetType().GetProperty(p.Name).SetValue(requestFI, _value);
                        }
                    }
                    // Links the field to the section copy saved one level up.
                    requestFI.NavId = Pid;
                    var resultFI = MappingBaseBO<Ixralia.Model.BO.FormItemBO>(requestFI);
                    mSession.FormItemBLL.Save(resultFI);
                    Pid2 = resultFI.Id;
                    break;
                default:
                    Console.WriteLine("Default case default");
                    break;
            }
            // Depth first: each child subtree is fully copied before its next sibling.
            if (json.Children.ToArray().Length > 0)
            {
                foreach (Ixralia.Model.TO.Response.Config.ModuleCopy  item in json.Children)
                {
                    insterModule(item, Pid2);
                }
            }
        }

        /// <summary>
        /// Entry for the root node, which has no parent, so a null parent id is passed.
        /// </summary>
        public void insterModule(Ixralia.Model.TO.Response.Config.ModuleCopy json)
        {
            insterModule(json,null);
        }
            public void config()
        {
            
            // Only the first line is read, so the whole tree must be serialized on a single line.
            System.IO.StreamReader file =
          System.IO.File.OpenText(@"C:\1\config.json");
            Ixralia.Model.TO.Response.Config.ModuleCopy c2;
            try
            {
                c2 = JsonConvert.DeserializeObject<Ixralia.Model.TO.Response.Config.ModuleCopy>(file.ReadLine());
            }
            finally
            {
                file.Close();
            }
            // The stream is closed before the copy starts, so the file is not held open during the
            // saves.
            insterModule(c2);
        }
        /// <summary>
        /// 新增
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ModuleVO>> Run(string id)
        {
            EntityResponse<ModuleVO> response = new EntityResponse<ModuleVO>();
            // Runs the copy on every call; the id argument is not used, and the response is sent
            // back empty.
            config();
            return CallbackData(response);
        }
    }
}
