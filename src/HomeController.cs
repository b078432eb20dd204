/*
 * Serves the MVC pages: a home page, a configuration page that shows the Version app setting, and
 * a password-gated page listing the log files under the application's Log directory. A static
 * helper lists a folder's files with their formatted sizes, and Running answers true as a
 * reachability check.
 */
using Newtonsoft.Json;
using Ixralia.BLL;
using Ixralia.Common.Tools;
using Ixralia.Common.Tools.DataFormat;
using Ixralia.DAL.Common;
using Ixralia.Model;
using Ixralia.Model.FTP;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Configuration;
using System.IO;
using Ixralia.Common;

namespace Ixralia.Api.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";
            
            return View();
        }

        public ActionResult Config()
        {
            ViewBag.Title = "CTMS Config";
            ViewBag.Version = WebConfigurationManager.AppSettings["Version"];
            return View();
        }

        public ActionResult Log(string password)
        {
            // The view always receives Login, but Files is set only after a successful check, so a
            // wrong password gives the view no file list.
            var isLogin = ApiIdentityVerification.CheckPassword(password);
            if (isLogin)
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + @"/Log/");
                // Only files inside subfolders of Log are listed, one level deep, and files placed
                // directly in Log are skipped. Each entry is name, formatted size and
                // "folder/name", the last being the path relative to Log.
                var logFiles = dir.GetDirectories().SelectMany(d => d.GetFiles().Select(f => {
                    var size = FileHelper.FormatBytesStr(f.Length);
                    return new string[] { f.Name, size, d.Name + "/" + f.Name };
                })).ToList();
                ViewBag.Title = "CTMS Log";
                ViewBag.Files = logFiles;
            }
            ViewBag.Login = isLogin;
            return View();
        }


        //获取文件列表
        public static Dictionary<string, string> GetFileList(string path)
        {
            DirectoryInfo theFolder = new DirectoryInfo(path);
            Dictionary<string, string> fileList = new Dictionary<string, string>();
            // Unlike Log, only the given folder's top level is read; the dictionary is keyed by
            // file name, with the formatted size as its value.
            foreach (FileInfo fi in theFolder.GetFiles())
            {
                var size = FileHelper.FormatBytesStr(fi.Length);
                fileList.Add(fi.Name, size);
            }

            return fileList;
        }

        [HttpGet]
        public bool Running()
        {
            // Does no other work, so any response at all shows the application is serving
            // requests.
            return true;
        }
    }
}
