/*
 * Covers the menu group grid from adding through to the final delete, and which sign-in or role
 * each edit action demands. Grid calls go through MenuGroup, which starts a request and signs in
 * as admin each time. Allowed instead reruns an action's Authorize filters against whatever user
 * the current request holds, without calling the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using TELRANOR.Web.Controllers;
using TELRANOR.Web.Models;
using Xunit;

namespace TELRANOR.Tests
{
    public class MenuGroupTests : IDisposable
    {
        private readonly TestApp app = new TestApp();

        public void Dispose()
        {
            app.Dispose();
        }

        private MenuGroupController MenuGroup()
        {
            app.NewRequest("http://localhost/MenuGroup");
            app.SignInAs("admin");
            return app.Controller<MenuGroupController>();
        }

        private static List<MenuGroupViewModel> Grid(ActionResult result)
        {
            return ((IEnumerable<MenuGroupViewModel>)((PartialViewResult)result).Model).ToList();
        }

        /// <summary>Runs the action's [Authorize] filters for the current user, as MVC does before the action.</summary>
        private bool Allowed(string action)
        {
            var controller = app.Controller<MenuGroupController>();
            var descriptor = new ReflectedControllerDescriptor(typeof(MenuGroupController)).FindAction(controller.ControllerContext, action);
            var context = new AuthorizationContext(controller.ControllerContext, descriptor);
            // A filter that refuses sets context.Result, so a null result after all filters means
            // the user would reach the action.
            foreach (var filter in descriptor.GetFilterAttributes(true).OfType<AuthorizeAttribute>()) filter.OnAuthorization(context);
            return context.Result == null;
        }

        [Fact]
        public void Menu_groups_are_listed_added_edited_deactivated_reactivated_and_deleted()
        {
            // Eight groups are seeded as active.
            Assert.Equal(8, Grid(MenuGroup().GridMenuGroupPartial(true)).Count);
            var added = Grid(MenuGroup().EditModesAddNewPartial(new MenuGroupViewModel { Name = "Báo cáo" }, true)).Single(x => x.Name == "Báo cáo");
            // Adding the same name again is refused through EditError.
            var duplicate = (PartialViewResult)MenuGroup().EditModesAddNewPartial(new MenuGroupViewModel { Name = "Báo cáo" }, true);
            Assert.Equal("Đã tồn tại tên nhóm menu: Báo cáo", duplicate.ViewData["EditError"]);

            added.Name = "Báo cáo tổng hợp";
            Assert.Contains(Grid(MenuGroup().EditModesUpdatePartial(added, true)), x => x.ID == added.ID && x.Name == "Báo cáo tổng hợp");
            // Delete only deactivates: the group leaves the active grid and is then the only row
            // of the inactive one.
            Assert.DoesNotContain(Grid(MenuGroup().EditModesDeletePartial(added, true)), x => x.ID == added.ID);
            Assert.Equal(new[] { added.ID }, Grid(MenuGroup().GridMenuGroupPartial(false)).Select(x => x.ID));
            // ActiveData brings it back, while RemoveData deletes the row for good.
            Assert.Contains(Grid(MenuGroup().ActiveData(added.ID, true)), x => x.ID == added.ID);
            Assert.DoesNotContain(Grid(MenuGroup().RemoveData(added.ID, true)), x => x.ID == added.ID);
            using (var db = app.Db()) Assert.Null(db.MenuGroups.Find(added.ID));
        }

        [Fact]
        public async Task Add_and_edit_need_a_sign_in_and_deactivate_reactivate_and_delete_their_role()
        {
            app.NewRequest("http://localhost/MenuGroup");
            // With no one signed in, both add and update are refused.
            Assert.False(Allowed("EditModesAddNewPartial") || Allowed("EditModesUpdatePartial"));
            // A user holding only RemoveMenuGroup may remove but neither reactivate nor
            // deactivate, so each of those needs its own role.
            app.SignInAs("giaovien", "RemoveMenuGroup");
            Assert.True(Allowed("RemoveData"));
            Assert.False(Allowed("ActiveData"));
            Assert.False(Allowed("EditModesDeletePartial"));

            // After the admin signs in through the real action, all three are allowed.
            app.NewRequest("http://localhost/Account/SignIn");
            await app.Controller<AccountController>().SignIn(TestApp.AdminUser, TestApp.AdminPassword);
            app.NewRequest("http://localhost/MenuGroup");
            Assert.True(Allowed("RemoveData") && Allowed("ActiveData") && Allowed("EditModesDeletePartial"));
        }
    }
}
