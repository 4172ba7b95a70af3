/*
 * Loops over the illustration page controllers and checks four things for each. Its Index carries
 * [Authorize] and returns a view. It sets ViewBag.Menu to the controller name without
 * "Controller". An Index.cshtml with that name exists in the web project's Views folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.Mvc;
using TELRANOR.Web.Controllers;
using Xunit;

namespace TELRANOR.Tests
{
    public class PagesTests : IDisposable
    {
        private readonly TestApp app = new TestApp();

        public void Dispose()
        {
            app.Dispose();
        }

        [Fact]
        public void Every_illustration_page_opens_for_a_signed_in_user_only()
        {
            var pages = new[]
            {
                typeof(AceticAcidController), typeof(AminoAcidController), typeof(AnilinController), typeof(AxetylenController),
                typeof(BenzeneController), typeof(BinhdienphanController), typeof(BohrController), typeof(QuatrinhtaotinhbotController),
                typeof(RutherfordController), typeof(SacarozoController), typeof(TinhbotController), typeof(MagnetController),
                typeof(SongamtrongnuocController), typeof(SongamchatkhiController), typeof(SongamchatranController)
            };
            // Climbs five levels from the test output folder to the web project, so the check
            // depends on where the tests are built.
            var views = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TELRANOR.Web/Views"));
            foreach (var type in pages)
            {
                var name = type.Name.Replace("Controller", "");
                var index = type.GetMethod("Index");
                // Controller<T> is called through reflection because each type is only known at
                // run time.
                var controller = (Controller)typeof(TestApp).GetMethod("Controller").MakeGenericMethod(type).Invoke(app, null);

                Assert.NotNull(index.GetCustomAttribute<AuthorizeAttribute>());
                Assert.IsType<ViewResult>(index.Invoke(controller, null));
                Assert.Equal(name, (string)controller.ViewBag.Menu);
                // The page name is the failure message, so a missing view names its page.
                Assert.True(File.Exists(Path.Combine(views, name, "Index.cshtml")), name);
            }
        }
    }
}
