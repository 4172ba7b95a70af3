/*
 * Starts a Python chat stub on a free loopback port and points the app at it through the
 * TELRANOR_CHAT_URL environment variable. It waits until the stub accepts connections, then checks
 * that ChatController.Index puts the question and an answer built from it into ViewBag. It then
 * checks that an unreachable address yields an error on the default view. Dispose stops the stub,
 * clears the variable and disposes the app.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using TELRANOR.Web.Controllers.Category;
using Xunit;

namespace TELRANOR.Tests
{
    public class ChatTests : IDisposable
    {
        private readonly TestApp app = new TestApp();
        private readonly Process chatApi;

        public ChatTests()
        {
            // Binding port 0 makes the OS pick a free port; only the number is kept, and the
            // listener is stopped at once so the stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Climbs five folders up from the test output folder to reach the stubs folder, so the
            // path depends on the build output layout.
            var script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/ChatApi/chat_api.py"));
            // The script path is quoted so spaces in it survive, and the port is passed as the
            // script's only other argument.
            chatApi = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + port) { UseShellExecute = false });
            Environment.SetEnvironmentVariable("TELRANOR_CHAT_URL", "http://127.0.0.1:" + port + "/");
            // Polls up to 50 times, 100 ms apart (about five seconds), until the stub accepts a
            // TCP connection; if it never does, the loop just ends and the test runs anyway.
            for (var i = 0; i < 50; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // The stub is killed and awaited first; the variable is process-wide, so it is cleared
            // afterwards to keep it out of other test classes.
            chatApi.Kill();
            chatApi.WaitForExit();
            Environment.SetEnvironmentVariable("TELRANOR_CHAT_URL", null);
            app.Dispose();
        }

        [Fact]
        public async Task The_question_is_shown_with_the_answer_built_from_it()
        {
            const string question = "Nước sôi ở bao nhiêu độ?";
            app.NewRequest("http://localhost/Chat/Index");
            var controller = app.Controller<ChatController>();

            Assert.IsType<ViewResult>(await controller.Index(question));
            Assert.Equal(question, (string)controller.ViewBag.Text);
            // The answer must open with the question wrapped in curly quotes.
            Assert.StartsWith("Về “" + question + "”", (string)controller.ViewBag.Answer);

            // the page shows why the content API did not answer
            Environment.SetEnvironmentVariable("TELRANOR_CHAT_URL", "http://127.0.0.1:1/");
            // A new controller is needed after the variable changes; loopback port 1 is expected
            // to refuse, so Index falls back to its default view ("" name) with EditError set.
            controller = app.Controller<ChatController>();
            var result = Assert.IsType<ViewResult>(await controller.Index(question));
            Assert.Equal("", result.ViewName);
            Assert.NotNull(result.ViewData["EditError"]);
        }
    }
}
