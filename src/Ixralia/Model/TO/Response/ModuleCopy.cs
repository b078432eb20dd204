using System.Collections.Generic;
using Ixralia.Model.BO;
using Ixralia.Model.VO;

namespace Ixralia.Model.TO.Response.Config
{
    /// <summary>
    /// A node of a module tree to copy (CopyController): type names which of the objects it
    /// carries (ModuleVO, ModuleVersionBO, FormNavVO, FormItemVO); the children hang under it
    /// </summary>
    public class ModuleCopy
    {
        public string type { get; set; }
        public ModuleVO ModuleVO { get; set; }
        public ModuleVersionBO ModuleVersionBO { get; set; }
        public FormNavVO FormNavVO { get; set; }
        public FormItemVO FormItemVO { get; set; }
        public List<ModuleCopy> Children { get; set; } = new List<ModuleCopy>();
    }
}
