/*
 * These tests drive the puzzle feature through its real controllers: PuzzleSessionController
 * manages sessions, SetupPuzzleController adds, edits and deletes clues, and PuzzleController
 * serves the play page. xUnit builds a new instance of this class for each test. The constructor
 * signs in as the admin user and stores one session whose ID every helper reuses. Before each
 * controller call a helper starts a new request, and the setup helpers also put the SessionId
 * cookie on it. Results are checked through the returned view data and JSON, and then again
 * through fresh database contexts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Model.Models;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;

namespace TELRANOR.Tests
{
    public class PuzzleTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own TestApp, because xUnit constructs the class again for every
        /// [Fact], and Dispose releases it.
        /// </summary>
        private readonly TestApp app = new TestApp();
        /// <summary>
        /// This is the ID of the session the constructor creates. It goes into the setup cookie,
        /// the play-page call and the session-delete test.
        /// </summary>
        private readonly int sessionId;

        public PuzzleTests()
        {
            // Signing in comes before the seeding and before any controller call, so every later
            // request runs as the admin user.
            app.SignInAs(TestApp.AdminUser);
            using (var db = app.Db())
            {
                var session = db.PuzzleSessions.Add(new PuzzleSession { SessionName = "Thủ đô" });
                db.SaveChanges();
                // The ID is read only after SaveChanges, because the database assigns it on
                // insert.
                sessionId = session.ID;
            }
        }

        public void Dispose()
        {
            app.Dispose();
        }

        /// <summary>
        /// The new request is started before the controller is built, so that the controller is
        /// created against this request and not the one before it.
        /// </summary>
        private T Controller<T>(string url) where T : Controller
        {
            app.NewRequest("http://localhost" + url);
            return app.Controller<T>();
        }

        /// <summary>A setup request with the cookie that SetupPuzzle/Index gives the browser.</summary>
        private SetupPuzzleController Setup(string action)
        {
            var controller = Controller<SetupPuzzleController>("/SetupPuzzle/" + action);
            // The cookie is set after the controller exists and goes onto app.Context, which the
            // controller is expected to read. It stands in for the cookie a browser would send
            // back after SetupPuzzle/Index.
            app.Context.Request.Cookies.Set(new HttpCookie("SessionId", sessionId.ToString()));
            return controller;
        }

        private void PostForm(string name, string value)
        {
            var form = app.Context.Request.Form;
            // The request form collection is read-only. This flips NameObjectCollectionBase's
            // non-public IsReadOnly flag to write one field, then sets it back so the framework
            // finds the collection as it expects.
            var readOnly = typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
            readOnly.SetValue(form, false);
            form[name] = value;
            readOnly.SetValue(form, true);
        }

        private PartialViewResult AddClue(string suggest, string answer)
        {
            // The cast expects a partial view both on success and on refusal. Callers read either
            // the grid model or ViewData["EditError"] from it.
            return (PartialViewResult)Setup("EditModesAddNewPartial")
                .EditModesAddNewPartial(new PuzzleViewModel { Suggest = suggest, Answer = answer });
        }

        private PartialViewResult EditClue(int id, string suggest, string answer)
        {
            // The ID picks the clue to change. The session again comes from the cookie set by
            // Setup.
            return (PartialViewResult)Setup("EditModesUpdatePartial")
                .EditModesUpdatePartial(new PuzzleViewModel { ID = id, Suggest = suggest, Answer = answer });
        }

        private Task<ActionResult> AddSession(string name)
        {
            // The session actions take no arguments, so the session name has to be posted as the
            // SessionName form field on this request.
            var controller = Controller<PuzzleSessionController>("/PuzzleSession/EditModesUpdatePartial");
            PostForm("SessionName", name);
            return controller.EditModesUpdatePartial();
        }

        [Fact]
        public async Task Sessions_are_added_listed_and_deleted_with_their_puzzles()
        {
            // A name that is only a space is refused with action 1 and a message. Action 0,
            // asserted next, means the session was stored.
            var refused = TestApp.Json(await AddSession(" "));
            Assert.Equal(1, (int)refused["action"]);
            Assert.Equal("Vui lòng nhập tên phiên.", (string)refused["mss"]);

            Assert.Equal(0, (int)TestApp.Json(await AddSession("Sông ngòi"))["action"]);

            var list = (PartialViewResult)Controller<PuzzleSessionController>("/PuzzleSession/SessionPartital").SessionPartital();
            var sessions = (List<PuzzleSession>)list.ViewBag.Session;
            // The listing puts the new "Sông ngòi" ahead of the constructor's "Thủ đô".
            Assert.Equal(new[] { "Sông ngòi", "Thủ đô" }, sessions.Select(x => x.SessionName));

            // A clue is added first so the final check that no puzzles remain shows that deleting
            // a session also deletes its clues.
            AddClue("Thủ đô của Việt Nam", "Hà Nội");
            var delete = Controller<PuzzleSessionController>("/PuzzleSession/EditModesDeletePartial");
            // The delete action also reads its argument from the form, under the field name
            // SessionIdDel.
            PostForm("SessionIdDel", sessionId.ToString());
            Assert.True((bool)TestApp.Json(await delete.EditModesDeletePartial())["result"]);

            using (var db = app.Db())
            {
                Assert.False(db.PuzzleSessions.Any(x => x.ID == sessionId));
                Assert.False(db.Puzzles.Any());
            }
        }

        [Fact]
        public void Setup_opens_a_session_and_adds_edits_and_deletes_clues()
        {
            var index = (ViewResult)Controller<SetupPuzzleController>("/SetupPuzzle/Index").Index(sessionId);
            Assert.Equal("Thủ đô", (string)index.ViewBag.SessionName);
            // Index both fills ViewBag.SessionName and writes the SessionId cookie to the
            // response. The clue helpers copy that cookie.
            Assert.Equal(sessionId.ToString(), app.Context.Response.Cookies["SessionId"].Value);

            // A blank suggestion and an empty answer are each refused with their own message in
            // EditError.
            Assert.Equal("Vui lòng nhập gợi ý.", AddClue(" ", "Huế").ViewData["EditError"]);
            Assert.Equal("Vui lòng nhập đáp án.", AddClue("Cố đô", "").ViewData["EditError"]);

            var grid = AddClue("Cố đô", " Huế ");
            var added = Assert.Single((IEnumerable<PuzzleViewModel>)grid.Model);
            // The stored answer is trimmed, lower-cased and stripped of accents, so " Huế "
            // becomes "hue". The clue is attached to the session in the cookie.
            Assert.Equal("hue", added.Answer);
            Assert.Equal(sessionId, added.SessionID);

            var edited = Assert.Single((IEnumerable<PuzzleViewModel>)EditClue(added.ID, "Cố đô triều Nguyễn", "Huế").Model);
            Assert.Equal("Cố đô triều Nguyễn", edited.Suggest);

            var delete = Setup("EditModesDeletePartial");
            // This delete reports its result under "success", not "result" as the session delete
            // does.
            Assert.True((bool)TestApp.Json(delete.EditModesDeletePartial(new PuzzleViewModel { ID = added.ID }))["success"]);
            using (var db = app.Db())
                Assert.False(db.Puzzles.Any());
        }

        [Fact]
        public void Answers_are_unique_once_normalised_and_an_edit_may_keep_its_own()
        {
            AddClue("Thủ đô của Việt Nam", "Hà Nội");
            AddClue("Cố đô", "Huế");
            int haNoi, hue;
            using (var db = app.Db())
            {
                // Accents are removed but inner spaces are kept, so "Hà Nội" is stored as "ha
                // noi".
                haNoi = db.Puzzles.Single(x => x.Answer == "ha noi").ID;
                hue = db.Puzzles.Single(x => x.Answer == "hue").ID;
                Assert.Equal(TestApp.AdminUser, db.Puzzles.Find(haNoi).CreateBy);
                Assert.True(db.Puzzles.Find(haNoi).Active);
            }

            // "  HÀ NỘI " normalises to the same "ha noi", so it is refused and the message shows
            // the normalised answer.
            Assert.Equal("Đã tồn tại đáp án này: ha noi", AddClue("Thủ đô", "  HÀ NỘI ").ViewData["EditError"]);
            // Saving a clue with the answer it already has is not a clash, so the check must skip
            // the clue being edited.
            Assert.Null(EditClue(haNoi, "Thủ đô nước ta", "Hà Nội").ViewData["EditError"]);
            // Giving another clue an existing answer is refused, and the next block shows the clue
            // keeps "hue".
            Assert.Equal("Đã tồn tại đáp án này: ha noi", EditClue(hue, "Cố đô", "ha noi").ViewData["EditError"]);

            using (var db = app.Db())
            {
                Assert.Equal(2, db.Puzzles.Count());
                Assert.Equal("hue", db.Puzzles.Find(hue).Answer);
                Assert.Equal("Thủ đô nước ta", db.Puzzles.Find(haNoi).Suggest);
            }
        }

        [Fact]
        public void Play_shows_the_session_clues_with_answers_without_spaces()
        {
            AddClue("Thành phố mang tên Bác", "Thành phố Hồ Chí Minh");

            var result = (ViewResult)Controller<PuzzleController>("/Puzzle/Index").Index(sessionId);

            Assert.Equal("Thủ đô", (string)result.ViewBag.SessionNameBF);
            var clue = Assert.Single((List<Puzzle>)result.ViewBag.PuzzleData);
            Assert.Equal("Thành phố mang tên Bác", clue.Suggest);
            // The play page gets the answer lower-cased, without accents and with every space
            // removed, so the whole phrase becomes one word.
            Assert.Equal("thanhphohochiminh", clue.Answer);
        }
    }
}
