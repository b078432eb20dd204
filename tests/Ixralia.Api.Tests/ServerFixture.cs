/*
 * The fixture looks for start.sh, picks free ports and gives the program a fresh folder for its
 * data, stub state and temp files. It then polls /Home/Running until the reply contains True,
 * keeping the program's output to report if the start fails. Client builds cookie-keeping
 * HttpClients that send the app key and a token fetched from the stub's /iam/token. The Api
 * extensions block on each call and parse the JSON reply. ServerCollection ties the fixture to the
 * "server" collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    /// <summary>
    /// Starts the program with start.sh once per run, on free ports and a fresh database, and
    /// stops it at the end.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// This value is sent in the AppKey header by every client unless appKey is false.
        /// </summary>
        public const string AppKey = "ixralia-ctms-app";
        public string Root { get; }
        public string BaseUrl { get; }
        public string StubUrl { get; }
        /// <summary>
        /// This is the folder where the stubs keep their state; tests read files from it directly.
        /// </summary>
        public string StubState { get; }
        private readonly Process process;
        /// <summary>
        /// Both output handlers append here, and a lock is taken because the two streams raise
        /// events on their own threads.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();

        public ServerFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends in a slash, and GetDirectoryName of "/x/bin/Debug/" would return
            // "/x/bin/Debug" again. Trimming first gives "/x/bin", so each pass moves up one
            // folder.
            while (!File.Exists(Path.Combine(Root, "start.sh")))
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            // A new GUID-named folder per fixture keeps each run's data and stub state apart.
            string runDir = Path.Combine(Path.GetTempPath(), "ixralia-test-" + Guid.NewGuid().ToString("N"));
            int port = FreePort(), stubPort = FreePort();
            BaseUrl = "http://127.0.0.1:" + port;
            StubUrl = "http://127.0.0.1:" + stubPort;
            // Both streams are redirected so the output can be shown when the start fails.
            var info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["PORT"] = port.ToString();
            // The FastCGI and memcached ports are only passed to the program and are not kept.
            info.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
            info.EnvironmentVariables["MEMCACHED_PORT"] = FreePort().ToString();
            info.EnvironmentVariables["STUB_PORT"] = stubPort.ToString();
            StubState = Path.Combine(runDir, "stubs");
            info.EnvironmentVariables["STUB_STATE"] = StubState;
            info.EnvironmentVariables["DATA_DIR"] = Path.Combine(runDir, "data");
            // Mono keeps the compiled pages under TMPDIR: a folder of its own keeps this run apart from another one
            info.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(Path.Combine(runDir, "tmp")).FullName;
            process = Process.Start(info);
            // The handlers are attached before reading begins, so no line is missed.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The program has up to five minutes to report that it is running.
            var deadline = DateTime.Now.AddMinutes(5);
            using (var client = new HttpClient())
            {
                while (true)
                {
                    try
                    {
                        // Connection errors while the program is still starting are swallowed, and
                        // the poll is tried again.
                        if (client.GetStringAsync(BaseUrl + "/Home/Running").Result.Contains("True"))
                            break;
                    }
                    catch (Exception) { }
                    // An early exit or the deadline stops the wait, and the collected output is
                    // put into the exception.
                    if (process.HasExited || DateTime.Now > deadline)
                        throw new Exception("start.sh did not start the program:\n" + output);
                    Thread.Sleep(1000);
                }
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the system pick an unused port, which is read back before
            // the listener is released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A client that keeps cookies; signed in as the user when one is given</summary>
        public HttpClient Client(string userName = null, string password = null, bool appKey = true)
        {
            // Each client gets its own CookieContainer, so sessions of different clients don't
            // mix.
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };
            if (appKey)
                client.DefaultRequestHeaders.Add("AppKey", AppKey);
            // AccessToken is added only for a named user; without one, the client calls as nobody.
            if (userName != null)
                client.DefaultRequestHeaders.Add("AccessToken", Token(userName, password));
            return client;
        }

        public string Token(string userName, string password)
        {
            using (var client = new HttpClient())
            {
                var body = new StringContent(new JObject { ["UserName"] = userName, ["Password"] = password }.ToString(), Encoding.UTF8, "application/json");
                // The token comes from the stub's /iam/token reply.
                return (string)JObject.Parse(client.PostAsync(StubUrl + "/iam/token", body).Result.Content.ReadAsStringAsync().Result)["AccessToken"];
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // TERM is sent to the bash process, and the fixture then waits up to 30 seconds
                // for it to exit.
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                process.WaitForExit(30000);
            }
        }
    }

    /// <summary>
    /// The collection name must match the Collection attributes of the test classes for them to
    /// share this fixture.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>Calls of the API as a client makes them</summary>
    public static class Api
    {
        public static JObject Get(this HttpClient client, string url)
        {
            return Read(client.GetAsync(url).Result);
        }

        public static JObject Post(this HttpClient client, string url, object body)
        {
            // The body is serialised with JToken.FromObject, so both anonymous objects and
            // JObjects can be passed.
            return Read(client.PostAsync(url, new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json")).Result);
        }

        /// <summary>
        /// A reply that is not a JSON object throws with its status code and text. A JSON reply is
        /// returned whatever its status code.
        /// </summary>
        private static JObject Read(HttpResponseMessage response)
        {
            string text = response.Content.ReadAsStringAsync().Result;
            try
            {
                return JObject.Parse(text);
            }
            catch (Exception)
            {
                throw new Exception((int)response.StatusCode + " " + text);
            }
        }

        /// <summary>
        /// This reads the reply's SubCode, which the tests compare with "Success" or "Failure".
        /// </summary>
        public static string SubCode(this JObject result) => (string)result["SubCode"];
    }
}
