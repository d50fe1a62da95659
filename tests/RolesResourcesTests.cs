/*
 * Tests the role and resource data-access classes against a live database. It covers roles,
 * resources, the modules linked to a resource, zone and category qualifications, and permissions
 * that tie a user, role, resource and module together. The static helpers each save one row in its
 * own committed transaction and return the object with its Id, so later steps can link to it.
 * Names come from TestDb.Unique, so separate runs do not share rows. Each test opens one
 * connection and closes it in finally; tests that write also roll back there, and tests that
 * create users hand them and their roles to Cleanup.
 */
using System;
using System.Linq;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Dao.StoredProcedure;
using Intranet.Model.Domain.ZoneGeografiche;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;
using Status = Intranet.Model.Domain.Auth.Module.ModuleStatus;

namespace It.Tests
{
    public class RolesResourcesTests
    {
        /// <summary>
        /// Fixed activation and termination dates that Link puts on every module link. Tests read
        /// them back to check that link dates survive the round trip unchanged.
        /// </summary>
        static readonly DateTime From = new DateTime(2020, 1, 2, 3, 4, 5);
        static readonly DateTime To = new DateTime(2030, 6, 7, 8, 9, 10);

        /// <summary>Saves a resource with a name of the test's own and finds its Id by that name.</summary>
        static Resource NewResource(IConnectionReaper reaper, string name, decimal? parent = null)
        {
            // The helper commits its own transaction, so the new row is visible to the reads and
            // links that follow it.
            var dao = new ResourcesDaoSp(reaper);
            var res = new Resource { Name = name, Description = "d " + name, Order = "1", Photo = "p.png", Id_Parent = parent };
            reaper.BeginTransaction();
            Assert.Equal(1, dao.Save(res));
            reaper.CommitTransaction();
            // The Id is read back by listing with the name. Single holds because the name is
            // unique to this test. The Name filter also matches longer names that share the text,
            // as the list test below shows, but prefix+"a" matches no sibling such as prefix+"b".
            res.Id = dao.List(new Resource { Name = name }).Single().Id;
            return res;
        }

        static Role NewRole(IConnectionReaper reaper)
        {
            // Save fills in role.Id, which the role test checks (a.Id > 0) and which every later
            // link relies on.
            var role = new Role { Denominazione = TestDb.Unique("role"), Descrizione = "r" };
            reaper.BeginTransaction();
            Assert.Equal(1, new RolesDaoSp(reaper).Save(role));
            reaper.CommitTransaction();
            return role;
        }

        /// <summary>
        /// Returns the count that Save gives for the link. It is 1 both for a new link and for a
        /// module already linked to the resource, whose link is then updated, as the
        /// modules-in-resource test checks.
        /// </summary>
        static int Link(IConnectionReaper reaper, Resource res, decimal module, Status status)
        {
            reaper.BeginTransaction();
            int n = new ResourcesDaoSp(reaper).Save(new Module { Id = module, Status = status, DateActivation = From, DateTermination = To }, res);
            reaper.CommitTransaction();
            return n;
        }

        static Permission Perm(User user, Role role, Resource res, decimal? module)
        {
            // The module Id may be null. That gives a permission with no module, as in the
            // resources-of-a-user test.
            return new Permission { User = user, Role = role, Resource = res, Module = new Module { Id = module } };
        }

        [Fact]
        public void RolesResourcesRoleSaveListDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new RolesDaoSp(reaper);
                Role a = NewRole(reaper), b = NewRole(reaper);
                // Ids grow with each save, so b, saved second, must get the larger Id.
                Assert.True(a.Id > 0 && b.Id > a.Id);

                decimal? id = a.Id;
                a.Descrizione = "changed";
                reaper.BeginTransaction();
                // Saving a role that already has an Id updates it in place: one row changes and
                // the Id stays the same.
                Assert.Equal(1, dao.Save(a));
                reaper.CommitTransaction();
                Assert.Equal(id, a.Id);

                var all = dao.List(new Role());
                Assert.Contains(all, r => r.Id == a.Id && r.Descrizione == "changed");
                Assert.Contains(all, r => r.Id == b.Id);
                // The Denominazione filter finds exactly the one role with that unique name.
                Assert.Equal(b.Id, dao.List(new Role { Denominazione = b.Denominazione }).Single().Id);

                reaper.BeginTransaction();
                // A role can be deleted by its name or by its Id. The second delete of b finds
                // nothing and reports 0.
                Assert.Equal(1, dao.Delete(new Role { Denominazione = a.Denominazione }));
                Assert.Equal(1, dao.Delete(new Role { Id = b.Id }));
                Assert.Equal(0, dao.Delete(new Role { Id = b.Id }));
                reaper.CommitTransaction();
                Assert.Empty(dao.List(new Role { Denominazione = a.Denominazione }));
            }
            finally
            {
                // Undoes a transaction left open when an assertion fails between BeginTransaction
                // and CommitTransaction, before the connection is closed.
                reaper.RollBackTransaction();
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesResourceSaveGetList()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new ResourcesDaoSp(reaper);
                string prefix = TestDb.Unique("res");
                Resource parent = NewResource(reaper, prefix + "a");
                Resource child = NewResource(reaper, prefix + "b", parent.Id);
                // Listing by the shared prefix returns both resources in save order, parent first.
                // This shows that the Name filter matches longer names that contain the given
                // text.
                Assert.Equal(new[] { parent.Id, child.Id }, dao.List(new Resource { Name = prefix }).Select(r => r.Id));

                Resource read = dao.Get(new Resource { Id = child.Id });
                Assert.Equal(prefix + "b", read.Name);
                Assert.Equal("p.png", read.Photo);
                // The child keeps the parent's Id given to NewResource as its Id_Parent.
                Assert.Equal(parent.Id, read.Id_Parent);

                child.Description = "changed";
                reaper.BeginTransaction();
                Assert.Equal(1, dao.Update(child));
                reaper.CommitTransaction();
                Assert.Equal("changed", dao.Get(child).Description);
                // Get returns null for an Id with no row, unlike GetModule below, which returns an
                // empty object.
                Assert.Null(dao.Get(new Resource { Id = 999999999 }));
                // A resource with no extra data saved gives null here.
                Assert.Null(dao.GetExtraData(new ResourceExtraData { Resource = child }));
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesModules()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new ResourcesDaoSp(reaper);
                // Reads only the module rows already in the database, so nothing is written and
                // finally just closes the connection.
                var all = dao.ListModules(new Module());
                Assert.True(all.Count > 10);
                Assert.Equal("Albo", all.Single(m => m.Id == (int)Module.Documentale.Albo).Denominazione);
                // The name filter matches part of a name: "Normativ" gives exactly the modules 106
                // and 107, in Id order.
                Assert.Equal(new decimal?[] { 106, 107 }, dao.ListModules(new Module { Denominazione = "Normativ" }).Select(m => m.Id));
                Assert.Equal("Bandi", dao.GetModule(new Module { Id = 303 }).Denominazione);
                // GetModule for an unknown Id returns an object whose Id is null, not null itself,
                // so callers must check the Id.
                Assert.Null(dao.GetModule(new Module { Id = 999 }).Id);
            }
            finally
            {
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesModulesInResource()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new ResourcesDaoSp(reaper);
                Resource res = NewResource(reaper, TestDb.Unique("res"));
                Assert.Equal(1, Link(reaper, res, 301, Status.ActiveInFullMode));
                Assert.Equal(1, Link(reaper, res, 302, Status.Inactive));

                var inRes = dao.ListModulesInResource(res);
                // Linked modules come back in Id order, carrying the status and dates that Link
                // saved.
                Assert.Equal(new decimal?[] { 301, 302 }, inRes.Select(m => m.Id));
                Assert.Equal(Status.ActiveInFullMode, inRes[0].Status);
                Assert.Equal(From, inRes[0].DateActivation);
                Assert.Equal(To, inRes[0].DateTermination);
                // IdResXMod is the key of the resource-to-module link and is positive for every
                // linked module.
                Assert.True(inRes[0].IdResXMod > 0);

                var every = dao.ListAllModulesAndModulesInResource(res);
                // The combined list holds every module, linked or not, so its length equals the
                // full module list.
                Assert.Equal(dao.ListModules(new Module()).Count, every.Count);
                Assert.Equal(inRes[1].IdResXMod, every.Single(m => m.Id == 302).IdResXMod);
                // A module not linked to the resource still appears in the combined list, with
                // IdResXMod 0.
                Assert.Equal(0, every.Single(m => m.Id == 303).IdResXMod);

                // Get by module and resource reads the link, so its Status is that of the link,
                // not of the module.
                Module one = dao.Get(new Module { Id = 302 }, res);
                Assert.Equal(Status.Inactive, one.Status);
                one.Status = Status.ActiveInDemoMode;
                reaper.BeginTransaction();
                Assert.Equal(1, dao.Update(one));
                reaper.CommitTransaction();
                Assert.Equal(Status.ActiveInDemoMode, dao.Get(new Module { Id = 302 }, res).Status);
                // Saving a module already in the resource updates its link.
                Assert.Equal(1, Link(reaper, res, 302, Status.Invisible));
                Assert.Equal(Status.Invisible, dao.Get(new Module { Id = 302 }, res).Status);
                // Get returns null for a module with no link to the resource.
                Assert.Null(dao.Get(new Module { Id = 303 }, res));
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesQualifications()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new ResourcesDaoSp(reaper);
                // A random resource Id between 100000000 and int.MaxValue that this test never
                // saves. Qualifications are stored against the Id alone, and the random value
                // keeps runs apart.
                var res = new Resource { Id = new Random().Next(100000000, int.MaxValue) };
                var mod = new Module { Id = 301 };
                var zone = new ZonaGeografica { Id = 4 };
                var cat = new Categoria { Id = 5 };
                reaper.BeginTransaction();
                Assert.Equal(1, dao.SaveZoneQualification(res, mod, zone));
                // Saving the same zone qualification again adds nothing and reports 0.
                Assert.Equal(0, dao.SaveZoneQualification(res, mod, zone));
                Assert.Equal(1, dao.SaveCategoryQualification(res, mod, cat));
                // Deleting reports 1 for the row it removes and 0 once the row is gone. All six
                // calls run in one transaction.
                Assert.Equal(1, dao.DelZoneQualification(res, mod, zone));
                Assert.Equal(0, dao.DelZoneQualification(res, mod, zone));
                Assert.Equal(1, dao.DelCategoryQualification(res, mod, cat));
                reaper.CommitTransaction();
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesPermissionsAddListRemove()
        {
            IConnectionReaper reaper = TestDb.Open();
            // Declared outside try so finally can hand whatever was created to Cleanup. They stay
            // null if setup fails first.
            User user = null;
            Role role = null;
            try
            {
                var dao = new RolesDaoSp(reaper);
                user = UsersTests.NewUser(reaper, TestDb.Unique("u"));
                role = NewRole(reaper);
                Resource res = NewResource(reaper, TestDb.Unique("res"));
                Link(reaper, res, 301, Status.ActiveInFullMode);
                Link(reaper, res, 302, Status.Inactive);

                reaper.BeginTransaction();
                Assert.Equal(1, dao.AddPermission(Perm(user, role, res, 301)));             // by role name
                Assert.Equal(0, dao.AddPermission(Perm(user, role, res, 301)));             // held already
                // A role given only by Id is found as well.
                Assert.Equal(1, dao.AddPermission(Perm(user, new Role { Id = role.Id }, res, 302)));
                // A role name that matches no role adds nothing, and the count is 0.
                Assert.Equal(0, dao.AddPermission(Perm(user, new Role { Denominazione = TestDb.Unique("none") }, res, 302)));
                reaper.CommitTransaction();

                // Filters by username alone: the empty role and resource and the null module match
                // everything.
                var filter = Perm(new User { Username = user.Username }, new Role(), new Resource(), null);
                var all = dao.List(filter, false);
                // Both permissions come back in module order and carry the link dates saved by
                // Link.
                Assert.Equal(new decimal?[] { 301, 302 }, all.Select(p => p.Module.Id));
                Assert.Equal(role.Id, all[0].Role.Id);
                Assert.Equal(res.Id, all[0].Resource.Id);
                Assert.Equal(From, all[0].Module.DateActivation);
                // With true, only module 301 is listed; its link is ActiveInFullMode, while 302's
                // is Inactive.
                Assert.Equal(301, dao.List(filter, true).Single().Module.Id);
                // FindAndList for a user gives the same single permission as the true list above.
                Assert.Equal(301, dao.FindAndList(user).Single().Module.Id);
                Assert.Equal(1, dao.IsInRole(Perm(user, role, res, 301)));
                // IsInRole reports 1 for the active 301 link and 0 for the inactive 302 link,
                // although the user holds both permissions.
                Assert.Equal(0, dao.IsInRole(Perm(user, role, res, 302)));

                var withRes = dao.ListWithResource(filter, false);
                Assert.Equal(2, withRes.Count);
                Assert.Equal(res.Name, withRes[0].Resource.Name);
                // The rows carry the resource name and the link status, here Inactive for 302.
                Assert.Equal(Status.Inactive, withRes[1].Module.Status);

                reaper.BeginTransaction();
                Assert.Equal(1, dao.RemovePermission(Perm(user, new Role { Id = role.Id }, res, 302)));
                Assert.Equal(0, dao.RemovePermission(Perm(user, new Role { Id = role.Id }, res, 302)));
                reaper.CommitTransaction();
                // After one of the two permissions is removed, a single one is left for the user.
                Assert.Single(dao.List(filter, false));
            }
            finally
            {
                reaper.RollBackTransaction();
                // Runs after the rollback, outside any explicit transaction. The resource and its
                // links are left in place.
                Cleanup(reaper, user, role);
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesUsersAndRolesByPermission()
        {
            IConnectionReaper reaper = TestDb.Open();
            User a = null, b = null;
            Role role = null, other = null;
            try
            {
                var dao = new RolesDaoSp(reaper);
                a = UsersTests.NewUser(reaper, TestDb.Unique("u"));
                b = UsersTests.NewUser(reaper, TestDb.Unique("u"));
                role = NewRole(reaper);
                other = NewRole(reaper);
                Resource res = NewResource(reaper, TestDb.Unique("res"));
                Link(reaper, res, 301, Status.ActiveInFullMode);
                Link(reaper, res, 302, Status.ActiveInDemoMode);
                reaper.BeginTransaction();
                dao.AddPermission(Perm(a, role, res, 301));
                dao.AddPermission(Perm(b, role, res, 301));
                dao.AddPermission(Perm(b, other, res, 302));
                // A permission with an empty User ties the role to module 301 without any user.
                dao.AddPermission(Perm(new User(), role, res, 301));                 // the role's own module
                reaper.CommitTransaction();
                var names = new[] { a.Username, b.Username }.OrderBy(n => n).ToArray();

                // Only the two real users are listed; the role's own row with an empty user gives
                // no user.
                Assert.Equal(names, dao.FindAndList(role, new User()).Select(u => u.Username).OrderBy(n => n));
                Assert.Equal(b.Username, dao.FindAndList(role, b).Single().Username);
                Assert.Equal(names, dao.FindAndList(Perm(new User(), new Role { Id = role.Id }, res, 301)).Select(u => u.Username).OrderBy(n => n));
                // An empty role with module 302 matches only b's permission through the other
                // role.
                Assert.Equal(b.Username, dao.FindAndList(Perm(new User(), new Role(), res, 302)).Single().Username);
                // Both of b's modules are listed, including 302, whose link is in demo mode.
                Assert.Equal(new decimal?[] { 301, 302 }, dao.FindAndList(b, res).Select(p => p.Module.Id));

                var byUser = dao.ListByPermission(Perm(new User { Username = b.Username }, new Role(), new Resource(), 302), false);
                // With false, b has exactly one role on module 302: the other role.
                Assert.Equal(other.Id, byUser.Single().Id);
                // With true the same filter gives two roles.
                Assert.Equal(2, dao.ListByPermission(Perm(new User { Username = b.Username }, new Role(), new Resource(), 302), true).Count);

                var noRoles = dao.ListWithAllNoRoles(Perm(new User(), new Role(), res, null), true);
                // Three rows for the resource: a and b on 301 through role, and b on 302 through
                // other.
                Assert.Equal(3, noRoles.Count);
                Assert.Equal(a.Id, noRoles.First(p => p.User.Username == a.Username).User.Id);
                // Rows come in a fixed order; the first row's module has the name asserted here.
                Assert.Equal("Circolari", noRoles[0].Module.Denominazione);
                // A disabled user is listed only when the filter user is disabled.
                reaper.BeginTransaction();
                new UsersDaoSp(reaper).Lock(a);
                reaper.CommitTransaction();
                Assert.Equal(2, dao.ListWithAllNoRoles(Perm(new User(), new Role(), res, null), true).Count);
                Assert.Equal(3, dao.ListWithAllNoRoles(Perm(new User { Disabled = true }, new Role(), res, null), true).Count);

                var roleModules = dao.List(new Role { Id = role.Id }, new Module());
                // One row for module 301, although three permissions name the role on it: a's, b's
                // and the role's own.
                Assert.Equal(301, roleModules.Single().Module.Id);
                Assert.Equal(role.Denominazione, roleModules[0].Role.Denominazione);
                var inRes = dao.List(new Role { Id = role.Id }, new Module(), res);
                Assert.Equal(Status.ActiveInFullMode, inRes.Single().Module.Status);
                // other has only b's permission on 302, and nothing is listed for it with the
                // resource.
                Assert.Empty(dao.List(new Role { Id = other.Id }, new Module(), res));
            }
            finally
            {
                reaper.RollBackTransaction();
                Cleanup(reaper, a, role);
                Cleanup(reaper, b, other);
                reaper.Close();
            }
        }

        [Fact]
        public void RolesResourcesResourcesOfAUser()
        {
            IConnectionReaper reaper = TestDb.Open();
            User user = null;
            Role role = null;
            try
            {
                var dao = new ResourcesDaoSp(reaper);
                user = UsersTests.NewUser(reaper, TestDb.Unique("u"));
                role = NewRole(reaper);
                string prefix = TestDb.Unique("res");
                // Two resources with names unique to this run: r1 gets an ActiveInFullMode link to
                // module 501, and r2 an Inactive one.
                Resource r1 = NewResource(reaper, prefix + "1"), r2 = NewResource(reaper, prefix + "2");
                Link(reaper, r1, 501, Status.ActiveInFullMode);
                Link(reaper, r2, 501, Status.Inactive);
                reaper.BeginTransaction();
                new RolesDaoSp(reaper).AddPermission(Perm(user, role, r1, 501));
                // This permission on r2 has no module.
                new RolesDaoSp(reaper).AddPermission(Perm(user, role, r2, null));
                reaper.CommitTransaction();

                Assert.Equal(new[] { r1.Id, r2.Id }, dao.ListByUsername(user).Select(r => r.Id));
                // With false, r2 is listed too, even though its permission names no module.
                Assert.Equal(new[] { r1.Id, r2.Id }, dao.ListByUsernameAndModule(user, new Module { Id = 501 }, false).Select(r => r.Id));
                // With true, only r1 is kept, the resource whose link to 501 is active.
                Assert.Equal(r1.Id, dao.ListByUsernameAndModule(user, new Module { Id = 501 }, true).Single().Id);
                // A module linked to neither resource gives an empty list.
                Assert.Empty(dao.ListByUsernameAndModule(user, new Module { Id = 502 }, false));
                Assert.Empty(dao.ListByUsername(new User { Username = TestDb.Unique("none") }));
            }
            finally
            {
                reaper.RollBackTransaction();
                Cleanup(reaper, user, role);
                reaper.Close();
            }
        }

        /// <summary>Deletes the user with its profile, and the role with its permissions.</summary>
        static void Cleanup(IConnectionReaper reaper, User user, Role role)
        {
            // Each argument may be null when setup stopped before creating it, and null ones are
            // skipped.
            if (user != null)
            {
                // The user's profile is deleted before the user itself.
                new UsersDaoSp(reaper).DelProfile(user);
                UsersTests.DeleteUsers(user);
            }
            // The role is deleted by Id, which, per this helper's summary, takes its permissions
            // with it.
            if (role != null) new RolesDaoSp(reaper).Delete(new Role { Id = role.Id });
        }
    }
}
