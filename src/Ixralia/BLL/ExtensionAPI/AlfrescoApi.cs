/*
 * Reads and creates folders in the document library under the AlfrescoUrl setting. Every request
 * goes through Send, which targets the children endpoint of a parent node and throws on a refusal
 * instead of returning a status. GetChildren lists a node's entries, and GetLogin posts the root
 * folder name under "-root-". DownloadData walks the tree recursively, mirroring each folder as a
 * local directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixralia.Common;
using Ixralia.Model.Alfresco;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Newtonsoft.Json.Linq;

namespace Ixralia.BLL.ExtensionAPI
{
    /// <summary>Client of the Alfresco document library (setting AlfrescoUrl)</summary>
    public static class AlfrescoApi
    {
        internal static JObject Send(string method, string parentId, object body = null)
        {
            // No token is sent; the parent id is URL-escaped into the query. A status other than
            // Success becomes an InvalidOperationException carrying the service's message.
            var result = ServiceClient.Send<JObject>(method, Config.Setting("AlfrescoUrl") + "/nodes/children?parentId=" + Uri.EscapeDataString(parentId), null, body);
            if (result.SubCode != SubCode.Success)
                throw new InvalidOperationException("Alfresco: " + result.Message);
            return result.Body;
        }

        /// <summary>The folders under the node</summary>
        public static List<AlfrescoNodeVO> GetChildren(string parentId)
        {
            // Each node is read from list.entries[i].entry of the reply.
            return Send("GET", parentId)["list"]["entries"].Select(e => e["entry"].ToObject<AlfrescoNodeVO>()).ToList();
        }

        public static AlfrescoNodeVO GetNodeByName(string parentId, string name)
        {
            // Exact, case-sensitive name match: null when no child has the name, and the first one
            // when several do.
            return GetChildren(parentId).FirstOrDefault(n => n.Name == name);
        }

        /// <summary>The caller's entry: the program's root folder (setting AlfrescoRoot, default CTMS), made when missing</summary>
        public static AlfrescoLoginVO GetLogin(OnlineInfo online)
        {
            // The new or found folder's id is read from entry.id of the reply; a null online still
            // yields a login, with no user name.
            var root = Send("POST", "-root-", new { name = Config.Setting("AlfrescoRoot") ?? "CTMS", nodeType = "cm:folder" });
            return new AlfrescoLoginVO { userName = online?.UserName, rootNodeId = (string)root["entry"]["id"] };
        }

        /// <summary>Copies the folder tree under the node to the data folder's Alfresco/{nodeId}; returns the count of folders</summary>
        public static int DownloadData(string nodeId)
        {
            // The DataDirectory setting wins; without it, folders go under the application's
            // App_Data, as App_Data/Alfresco/{nodeId}.
            string dir = Path.Combine(Config.Setting("DataDirectory") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"), "Alfresco", nodeId);
            Directory.CreateDirectory(dir);
            // The count covers every folder below nodeId at any depth, but not nodeId itself.
            return GetChildren(nodeId).Sum(n => Download(n, dir));
        }

        private static int Download(AlfrescoNodeVO node, string dir)
        {
            // Characters invalid in file names are removed, then leading and trailing dots and
            // spaces; a name such as ".." or "?" ends up empty, and the node id is used instead.
            string name = string.Concat(node.Name.Split(Path.GetInvalidFileNameChars())).Trim('.', ' ');
            string sub = Path.Combine(dir, name == "" ? node.Id : name);
            Directory.CreateDirectory(sub);
            // Counts one for this folder plus the counts of all its subfolders, making one request
            // per folder visited.
            return 1 + GetChildren(node.Id).Sum(n => Download(n, sub));
        }
    }
}
