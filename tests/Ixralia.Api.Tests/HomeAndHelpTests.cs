/*
 * Checks the MVC pages that answer without login: the home pages, the log browser and the
 * generated API help. The log test first writes files under the server's src/Log folder, so the
 * listing has known content.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class HomeAndHelpTests
    {
        private readonly ServerFixture server;

        public HomeAndHelpTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void HomePagesAnswer()
        {
            using (var client = server.Client())
            {
                Assert.Contains("CTMS", client.GetStringAsync("/Home/Index").Result);
                Assert.Contains("1.0.0", client.GetStringAsync("/Home/Config").Result);
                Assert.Equal("True", client.GetStringAsync("/Home/Running").Result);
            }
        }

        [Fact]
        public void LogListsFilesOfSubfoldersOnlyWithThePassword()
        {
            // One file goes into a subfolder and one into the top of the Log folder; only the
            // subfolder file should be listed.
            string dir = Path.Combine(server.Root, "src", "Log", "TestRun");
            Directory.CreateDirectory(dir);
            // 2048 bytes of 'x' are expected to show as "2 KB".
            File.WriteAllText(Path.Combine(dir, "listed.log"), new string('x', 2048));
            File.WriteAllText(Path.Combine(server.Root, "src", "Log", "toplevel.log"), "x");
            using (var client = server.Client())
            {
                string page = client.GetStringAsync("/Home/Log?password=ixralia-log").Result;
                Assert.Contains("TestRun/listed.log", page);
                Assert.Contains("2 KB", page);
                Assert.DoesNotContain("toplevel.log", page);
                // With a wrong password the page says "Not logged in" and lists no files.
                string refused = client.GetStringAsync("/Home/Log?password=wrong").Result;
                Assert.Contains("Not logged in", refused);
                Assert.DoesNotContain("listed.log", refused);
            }
        }

        [Fact]
        public void HelpListsActionsWithSummariesAndShowsOne()
        {
            using (var client = server.Client())
            {
                string index = client.GetStringAsync("/Help").Result;
                Assert.Contains("api/Quality/SaveQualityTask", index);
                Assert.Contains("保存质控任务", index);
                // The capture runs up to the next double quote; an empty match means the action's
                // link is missing from the index.
                string link = Regex.Match(index, "Help/Api/(POST-api-Quality-SaveQualityTask[^\"]*)").Groups[1].Value;
                Assert.NotEmpty(link);
                string api = client.GetStringAsync("/Help/Api/" + link).Result;
                Assert.Contains("保存质控任务", api);
                // The detail page carries only its own action's summary, not the delete action's
                // summary.
                Assert.DoesNotContain("删除质控任务", api);
            }
        }
    }
}
