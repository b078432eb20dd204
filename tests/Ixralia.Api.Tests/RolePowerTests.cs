/*
 * Checks roles, powers and action history through the Role and Power APIs on the shared server.
 * Names renders a power tree as text, so each tree check compares one string. The tests cover
 * study and tenant roles, role users added by CRA registration, power trees ordered by SortIndex
 * with role grants, and the navigation each caller gets from its roles. They also check history
 * entries filtered by user.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class RolePowerTests
    {
        /// <summary>
        /// These role ids are the ones whose grants decide the navigation of the admin and cra
        /// callers in the navigation test.
        /// </summary>
        private const string PM = "20100000-0000-4000-8000-000000000001", CRA = "20100000-0000-4000-8000-000000000002";
        private readonly ServerFixture server;

        public RolePowerTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// This reads the user list held by the CRA role.
        /// </summary>
        private static JToken Users(HttpClient admin) => admin.Get("/api/Role/GetRole?id=" + CRA)["Body"]["Entity"]["UserList"];

        /// <summary>
        /// Each node is rendered as its name, followed by its children in brackets when it has any;
        /// Root with children Menu (child Button) and Page gives "Root(Menu(Button),Page)".
        /// </summary>
        private static string Names(JToken tree) => string.Join(",", tree.Select(p => p["Name"] + (p["Children"].Any() ? "(" + Names(p["Children"]) + ")" : "")));

        [Fact]
        public void RolesAreSavedListedAndDeleted()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            {
                // Saving without an Id creates the role, and the reply carries the new role's Id.
                string study = (string)admin.Post("/api/Role/CreateOrUpdateRole", new { Name = "Study monitor" })["Body"]["Entity"]["Id"];
                // A tenant role is expected to be created even when its StudyId names no existing
                // study.
                string tenant = (string)admin.Post("/api/Role/CreateOrUpdateRoleTenant", new { Name = "Tenant monitor", StudyId = "no-such-study" })["Body"]["Entity"]["Id"];
                // Only the study role matches "monitor" here, so tenant roles are not part of
                // GetRoleList.
                Assert.Equal(new[] { "Study monitor" }, admin.Post("/api/Role/GetRoleList", new { Keyword = "monitor", PageIndex = 1, PageSize = 10 })["Body"]["List"].Select(r => (string)r["Name"]));
                var page = admin.Post("/api/Role/GetRoleListTenant", new { PageIndex = 2, PageSize = 1 })["Body"];
                // TotalCount counts every tenant-list role, not the single role on page 2.
                Assert.True((int)page["TotalCount"] >= 4);
                Assert.Equal("Tenant monitor", (string)admin.Get("/api/Role/GetRoleTenant?id=" + tenant)["Body"]["Entity"]["Name"]);
                Assert.Equal("Success", admin.Get("/api/Role/DeleteRole?id=" + study).SubCode());
                Assert.Equal("Success", admin.Get("/api/Role/DeleteRoleTenant?id=" + tenant).SubCode());
                Assert.Equal(JTokenType.Null, admin.Get("/api/Role/GetRole?id=" + study)["Body"]["Entity"].Type);

                // The random eight-character suffix keeps the user name unique between calls.
                string name = "cra" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // This client sends the app key but no AccessToken.
                using (var anonymous = server.Client())
                    anonymous.Post("/api/User/RegisterCRA", new { UserName = name, Name = name, Email = name + "@demo.local", Password = "New@123", StudyId = "role-test-study" });
                // Registration is expected to add the new user to the CRA role's users with the
                // StudyId that was given.
                string added = (string)Users(admin).Single(u => (string)u["StudyId"] == "role-test-study")["Id"];
                // The ids are comma-separated, and an unknown id in the list does not make the
                // call fail.
                Assert.Equal("Success", admin.Get("/api/Role/DeleteRoleUser?id=" + added + ",no-such-id").SubCode());
                Assert.DoesNotContain(Users(admin), u => (string)u["Id"] == added);
            }
        }

        [Fact]
        public void PowersFormTreesAndRolesGetThem()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            {
                admin.Post("/api/Power/SavePower", new { Id = "t-root", Name = "Root", IsMenu = true });
                admin.Post("/api/Power/SavePower", new { Id = "t-menu", ParentId = "t-root", Name = "Menu", IsMenu = true, SortIndex = 1 });
                admin.Post("/api/Power/SavePower", new { Id = "t-button", ParentId = "t-menu", Name = "Button" });
                admin.Post("/api/Power/SavePower", new { Id = "t-page", ParentId = "t-root", Name = "Page", IsMenu = true, SortIndex = 2 });
                // The list for t-root holds its subtree without t-root itself, with siblings
                // ordered by SortIndex: Menu (1) before Page (2).
                Assert.Equal("Menu(Button),Page", Names(admin.Post("/api/Power/GetPowerList", new { Id = "t-root" })["Body"]["List"]));
                Assert.Equal("Button", Names(admin.Post("/api/Power/GetProjectPowerList", new { PowerId = "t-menu" })["Body"]["PowerList"]));
                // Button is absent from the site map, matching that it is the only power saved
                // without IsMenu.
                Assert.Contains("Root(Menu,Page)", Names(admin.Get("/api/Power/GetSiteMap")["Body"]["List"]));
                Assert.Equal("t-root", (string)admin.Get("/api/Power/GetPower?id=t-menu")["Body"]["Entity"]["ParentId"]);

                string role = (string)admin.Post("/api/Role/CreateOrUpdateRole", new { Name = "Power holder" })["Body"]["Entity"]["Id"];
                admin.Post("/api/Role/CreateOrUpdateRolePower", new { RoleId = role, PowerIdList = new[] { "t-root", "t-menu" } });
                Assert.Equal(new[] { "t-root", "t-menu" }, admin.Get("/api/Role/GetRolePowerList?roleId=" + role)["Body"]["List"].Select(p => (string)p["PowerId"]));
                // One grant carries a file catalog and one does not; both powers are listed, but
                // only the given catalog is.
                admin.Post("/api/Power/CreateOrUpdateProjectRolePower", new { RoleId = role, RoleFileCatalogList = new object[] { new { PowerId = "t-button", FileCatalogId = "catalog-1" }, new { PowerId = "t-page" } } });
                var grants = admin.Get("/api/Power/GetProjectRolePowerList?roleId=" + role)["Body"];
                Assert.Equal(new[] { "t-button", "t-page" }, grants["RolePowerList"].Select(p => (string)p));
                Assert.Equal(new[] { "catalog-1" }, grants["RoleFileCatalogList"].Select(p => (string)p));

                // Deleting t-menu is expected to remove its child Button from the tree and to
                // remove the role's grant on t-button.
                Assert.Equal("Success", admin.Get("/api/Power/DeletePower?id=t-menu").SubCode());
                Assert.Equal("Page", Names(admin.Post("/api/Power/GetPowerList", new { Id = "t-root" })["Body"]["List"]));
                Assert.Equal(new[] { "t-page" }, admin.Get("/api/Power/GetProjectRolePowerList?roleId=" + role)["Body"]["RolePowerList"].Select(p => (string)p));
            }
        }

        [Fact]
        public void NavigationShowsOnlyThePowersOfTheCallersRoles()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                admin.Post("/api/Power/SavePower", new { Id = "n-root", Name = "Nav", IsMenu = true });
                admin.Post("/api/Power/SavePower", new { Id = "n-pm", ParentId = "n-root", Name = "PM page", IsMenu = true });
                admin.Post("/api/Power/SavePower", new { Id = "n-cra", ParentId = "n-root", Name = "CRA page", IsMenu = true });
                // Each role is granted the root plus one page of its own.
                admin.Post("/api/Role/CreateOrUpdateRolePower", new { RoleId = PM, PowerIdList = new[] { "n-root", "n-pm" } });
                admin.Post("/api/Role/CreateOrUpdateRolePower", new { RoleId = CRA, PowerIdList = new[] { "n-root", "n-cra" } });
                // Each caller sees the root with only the page its own role holds, which shows
                // that the admin caller holds PM and the cra caller holds CRA.
                Assert.Equal("Nav(PM page)", Names(admin.Get("/api/Power/GetPowerByUser")["Body"]["NavList"]));
                Assert.Equal("Nav(CRA page)", Names(cra.Get("/api/Power/GetPowerByUser")["Body"]["NavList"]));
            }
        }

        [Fact]
        public void ActionHistoryIsKeptPerCaller()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                // Each caller saves one entry, so the user filter below can tell them apart.
                admin.Post("/api/Power/SaveActionHistory", new { Name = "Opened flows", Url = "/flow", Parameter = "{}" });
                cra.Post("/api/Power/SaveActionHistory", new { Name = "Opened roles", Url = "/role" });
                // Filtering by this user id is expected to leave only the entry that the cra
                // client saved.
                var entry = admin.Post("/api/Power/GetActionHistoryList", new { UserId = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02", Keyword = "Opened", PageIndex = 1, PageSize = 10 })["Body"]["List"].Single();
                Assert.Equal("cra", (string)entry["UserName"]);
                var detail = admin.Get("/api/Power/GetActionHistory?id=" + entry["Id"])["Body"]["Entity"];
                // The entry's detail carries the name of the study of the caller who saved it.
                Assert.Equal("Demo Study A", (string)detail["StudyName"]);
                Assert.Equal("Success", admin.Get("/api/Power/ClearActionHistory").SubCode());
                // After the clear, an unfiltered list counts zero entries.
                Assert.Equal(0, (int)admin.Post("/api/Power/GetActionHistoryList", new { PageIndex = 1, PageSize = 10 })["Body"]["TotalCount"]);
            }
        }
    }
}
