using System.Collections.Generic;
using Ixralia.Model.VO;

namespace Ixralia.Model.VO
{
    /// <summary>下拉项</summary>
    public class DropDownListItemVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Ixralia.Model.TO.Response
{
    public class DropDownListResponse
    {
        public List<DropDownListItemVO> List { get; set; } = new List<DropDownListItemVO>();
    }
}
