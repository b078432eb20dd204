namespace Ixralia.Model
{
    /// <summary>系统配置（表 SystemConfig）：站点名称、标志、版权，启用的一条为当前配置</summary>
    public class SystemConfig : WebsiteConfig
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>站点显示的配置</summary>
    public class WebsiteConfig
    {
        public string SystemName { get; set; }
        public string Logo { get; set; }
        public string Copyright { get; set; }
    }
}

namespace Ixralia.Model.Alfresco
{
    /// <summary>Alfresco 登录信息：程序的根文件夹</summary>
    public class AlfrescoLoginVO
    {
        /// <summary>
        /// These two names are lower camel case as written; with name-based serialization, renaming
        /// either one changes its key.
        /// </summary>
        public string userName { get; set; }
        public string rootNodeId { get; set; }
    }

    /// <summary>Alfresco 节点</summary>
    public class AlfrescoNodeVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
