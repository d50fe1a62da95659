/*
 * Integration tests for UsersDaoSp, UsersTemporaryDaoSp and PersonalDataDaoSp against a database
 * opened through TestDb. Each test opens an IConnectionReaper and creates its own rows, using
 * names from TestDb.Unique or random ids. It runs DAO calls, mostly between BeginTransaction and
 * CommitTransaction, and then reads the results back to check them. Most finally blocks call
 * RollBackTransaction before cleanup, so a transaction left open by a failed assertion is ended.
 * Created users are then removed by DeleteUsers on a second connection, and the test's own reaper
 * is closed last.
 */
using System;
using System.Linq;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Dao.StoredProcedure;
using Intranet.Model.Domain.ZoneGeografiche;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;

namespace It.Tests
{
    /// <summary>
    /// Tests share no fields. Each test builds and tears down its own data, so none depends on
    /// another having run first.
    /// </summary>
    public class UsersTests
    {
        /// <summary>Creates and commits a user of the test's own; the caller deletes it.</summary>
        public static User NewUser(IConnectionReaper reaper, string username, string email = null, string cf = null)
        {
            // When email is omitted it is derived from the username plus a fixed domain, so each
            // generated user gets a distinct address. The password "pwd" and answer "a" are what
            // later tests check against.
            var user = new User
            {
                Username = username, Email = email ?? username + "@example.org", FiscalCode = cf,
                Password = "pwd", Question = "q?", Answer = "a", Comment = "c", Approved = true
            };
            // The insert is committed here, so the new row survives a later RollBackTransaction on
            // the same reaper. This is why every test must delete it explicitly.
            reaper.BeginTransaction();
            // Create returns the affected row count and fills user.Id, which the next lines check.
            Assert.Equal(1, new UsersDaoSp(reaper).Create(user));
            reaper.CommitTransaction();
            Assert.True(user.Id > 0);
            return user;
        }

        /// <summary>Deletes the users on a connection of its own (a failed read may leave the test's busy).</summary>
        public static void DeleteUsers(params User[] users)
        {
            // A separate connection is used so cleanup still works when the test's own reaper is
            // mid-transaction or unusable.
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new UsersDaoSp(reaper);
                // Null entries are skipped, so callers may pass users that were never created.
                // Delete's count is ignored, so a row already gone is not an error.
                foreach (var u in users.Where(u => u != null)) dao.Delete(u);
            }
            finally
            {
                reaper.Close();
            }
        }

        [Fact]
        public void UsersCreateUpdateDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            // The user starts as null, so if NewUser throws, the finally block has nothing to
            // delete.
            User user = null;
            try
            {
                var dao = new UsersDaoSp(reaper);
                user = NewUser(reaper, TestDb.Unique("u"));
                // The id is kept to prove that Update leaves the key unchanged.
                decimal id = user.Id;

                user.Email = "changed@example.org";
                user.Password = "";   // sent as NULL: the stored password stays
                user.Disabled = true;
                // A fixed timestamp lets the read-back be compared for exact equality.
                user.LastUsernameChange = new DateTime(2021, 3, 4, 5, 6, 7);
                reaper.BeginTransaction();
                Assert.Equal(1, dao.Update(user));
                reaper.CommitTransaction();
                Assert.Equal(id, user.Id);

                // GetWithSecurityData is looked up by username alone. Unlike Get, it returns the
                // stored password, so "pwd" shows that the empty password left it intact.
                User read = dao.GetWithSecurityData(new User { Username = user.Username });
                Assert.Equal(id, read.Id);
                Assert.Equal("changed@example.org", read.Email);
                Assert.Equal("pwd", read.Password);
                // ToString must not expose the password even though the object carries it.
                Assert.DoesNotContain("pwd", read.ToString());
                Assert.True(read.Disabled);
                Assert.True(read.Approved);
                Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), read.LastUsernameChange);
                // DateCreated was never set by NewUser, so a non-default value means the store
                // filled it in.
                Assert.NotEqual(DateTime.MinValue, read.DateCreated);

                // A username taken already is refused.
                reaper.BeginTransaction();
                // A duplicate username surfaces as a SqlException from the insert. The transaction
                // is rolled back rather than committed.
                Assert.Throws<System.Data.SqlClient.SqlException>(() => dao.Create(new User { Username = user.Username }));
                reaper.RollBackTransaction();

                reaper.BeginTransaction();
                Assert.Equal(1, dao.Delete(user));
                // Deleting the same user a second time affects zero rows instead of throwing.
                Assert.Equal(0, dao.Delete(user));
                reaper.CommitTransaction();
                Assert.Null(dao.Get(new User { Username = user.Username }));
                // The user is cleared so the finally block does not try to delete it again.
                user = null;
            }
            finally
            {
                reaper.RollBackTransaction();
                DeleteUsers(user);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersGetVariants()
        {
            IConnectionReaper reaper = TestDb.Open();
            User user = null;
            try
            {
                var dao = new UsersDaoSp(reaper);
                user = NewUser(reaper, TestDb.Unique("u"));

                // Get by Id alone returns the profile and question, but Password comes back as an
                // empty string rather than the stored value.
                User byId = dao.Get(new User { Id = user.Id });
                Assert.Equal(user.Username, byId.Username);
                Assert.Equal("", byId.Password);
                Assert.Equal("q?", byId.Question);

                // GetOnlyRelationalData matches on Email alone here.
                User relational = dao.GetOnlyRelationalData(new User { Email = user.Email });
                Assert.Equal(user.Id, relational.Id);
                Assert.Equal(user.Username, relational.Username);
                var miss = new User { Username = TestDb.Unique("none") };
                // On a miss, GetOnlyRelationalData hands back the very instance it was given, with
                // Id still 0. It does not return null, unlike GetWithSecurityData on the last line
                // of this test.
                Assert.Same(miss, dao.GetOnlyRelationalData(miss));
                Assert.Equal(0, miss.Id);

                // A user is returned only when the answer matches. A wrong answer gives null.
                Assert.Equal("a", dao.GetByUsernameAndAnswer(new User { Username = user.Username, Answer = "a" }).Answer);
                Assert.Null(dao.GetByUsernameAndAnswer(new User { Username = user.Username, Answer = "wrong" }));
                Assert.Null(dao.GetWithSecurityData(new User { Username = TestDb.Unique("none") }));
            }
            finally
            {
                DeleteUsers(user);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersChangePasswordAndQuestion()
        {
            IConnectionReaper reaper = TestDb.Open();
            User user = null;
            try
            {
                var dao = new UsersDaoSp(reaper);
                user = NewUser(reaper, TestDb.Unique("u"));

                // The three-argument overload checks the old password and reports "0" on mismatch
                // and "1" on success. After this call the password is "p2".
                Assert.Equal("0", dao.ChangePassword(user.Username, "wrong", "p2"));
                Assert.Equal("1", dao.ChangePassword(user.Username, "pwd", "p2"));
                // The two-argument overload sets the password without checking the old one. It
                // returns whether the user was found, not whether the value changed.
                Assert.True(dao.ChangePassword(user.Username, "p3"));
                Assert.True(dao.ChangePassword(user.Username, "p3"));   // same password: still found
                Assert.False(dao.ChangePassword(TestDb.Unique("none"), "p3"));

                // "p2" was replaced by "p3" above, so this call is refused and question and answer
                // stay unchanged.
                Assert.False(dao.ChangeQuestionAndAnswer(new User { Username = user.Username, Password = "p2", Question = "x", Answer = "y" }));
                Assert.True(dao.ChangeQuestionAndAnswer(new User { Username = user.Username, Password = "p3", Question = "q2", Answer = "a2" }));
                User read = dao.GetWithSecurityData(user);
                Assert.Equal("p3", read.Password);
                Assert.Equal("q2", read.Question);
                Assert.Equal("a2", read.Answer);
                Assert.NotEqual(DateTime.MinValue, read.LastPasswordChange);
            }
            finally
            {
                DeleteUsers(user);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersFailureCountersLockAndUnlock()
        {
            IConnectionReaper reaper = TestDb.Open();
            User user = null;
            try
            {
                var dao = new UsersDaoSp(reaper);
                user = NewUser(reaper, TestDb.Unique("u"));
                // The answer window is offset by one hour, so a swap between the two window
                // columns would fail the read-back.
                var start = new DateTime(2022, 5, 6, 7, 8, 9);
                user.FailurePasswordAttempt = 3;
                user.FailurePasswordAttemptWindowStart = start;
                user.FailureAnswerAttempt = 2;
                user.FailureAnswerAttemptWindowStart = start.AddHours(1);
                reaper.BeginTransaction();
                // Each of the three updates must touch exactly one row, and all three commit
                // together.
                Assert.Equal(1, dao.UpdatePasswordFailureCounter(user));
                Assert.Equal(1, dao.UpdateAnswerFailureCounter(user));
                Assert.Equal(1, dao.Lock(user));
                reaper.CommitTransaction();

                // Get returns the counters and lockout fields. Lock is seen only through Disabled
                // and a non-default LastLockout.
                User read = dao.Get(user);
                Assert.Equal(3, read.FailurePasswordAttempt);
                Assert.Equal(start, read.FailurePasswordAttemptWindowStart);
                Assert.Equal(2, read.FailureAnswerAttempt);
                Assert.Equal(start.AddHours(1), read.FailureAnswerAttemptWindowStart);
                Assert.True(read.Disabled);
                Assert.NotEqual(DateTime.MinValue, read.LastLockout);

                reaper.BeginTransaction();
                // UnLock clears Disabled and resets both failure counters to 0. For an unknown
                // username it affects no rows.
                Assert.Equal(1, dao.UnLock(user));
                Assert.Equal(0, dao.UnLock(new User { Username = TestDb.Unique("none") }));
                reaper.CommitTransaction();
                read = dao.Get(user);
                Assert.False(read.Disabled);
                Assert.Equal(0, read.FailurePasswordAttempt);
                Assert.Equal(0, read.FailureAnswerAttempt);
            }
            finally
            {
                reaper.RollBackTransaction();
                DeleteUsers(user);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersLastActivityLoginAndOnline()
        {
            IConnectionReaper reaper = TestDb.Open();
            User a = null, b = null;
            try
            {
                var dao = new UsersDaoSp(reaper);
                a = NewUser(reaper, TestDb.Unique("u"));
                b = NewUser(reaper, TestDb.Unique("u"));
                // A moment of the test's own, far ahead, so other users are not counted.
                var cut = new DateTime(2200 + new Random().Next(7000), 1, 1);
                // Activity is set at cut+1s for a and cut+60s for b. GetOnLineUser(cut) therefore
                // counts both. At cut+30s only b is later, so the count is 1.
                a.LastActivity = cut.AddSeconds(1);
                b.LastActivity = cut.AddMinutes(1);
                a.LastLogin = cut;
                reaper.BeginTransaction();
                Assert.Equal(1, dao.UpdateLastActivity(a));
                Assert.Equal(1, dao.UpdateLastActivity(b));
                // Only a gets a LastLogin. It is written by its own call, separate from
                // UpdateLastActivity.
                Assert.Equal(1, dao.UpdateLastLogin(a));
                reaper.CommitTransaction();

                Assert.Equal(2, dao.GetOnLineUser(cut));
                Assert.Equal(1, dao.GetOnLineUser(cut.AddSeconds(30)));
                User read = dao.Get(a);
                Assert.Equal(cut.AddSeconds(1), read.LastActivity);
                Assert.Equal(cut, read.LastLogin);
            }
            finally
            {
                reaper.RollBackTransaction();
                DeleteUsers(a, b);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersListByUsername()
        {
            IConnectionReaper reaper = TestDb.Open();
            User a = null, b = null;
            try
            {
                var dao = new UsersDaoSp(reaper);
                // Both usernames start with this prefix, so a prefix search finds exactly these
                // two.
                string prefix = TestDb.Unique("l");
                a = NewUser(reaper, prefix + "a");
                b = NewUser(reaper, prefix + "b");

                // The sequence comparison also requires a before b in the result.
                Assert.Equal(new[] { a.Username, b.Username }, dao.ListByUsername(prefix).Select(u => u.Username));
                Assert.Empty(dao.ListByUsername(TestDb.Unique("none")));
            }
            finally
            {
                DeleteUsers(a, b);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersFindAndSearchPagesWithTotal()
        {
            IConnectionReaper reaper = TestDb.Open();
            // The slots start as null, so DeleteUsers skips any user whose creation failed.
            var users = new User[3];
            try
            {
                var dao = new UsersDaoSp(reaper);
                string prefix = TestDb.Unique("p");
                string email = prefix + "@example.org";
                for (int i = 0; i < 3; i++) users[i] = NewUser(reaper, prefix + i, email);

                int total;
                // With three matching rows, arguments (0, 2) yield rows 0 and 1 and (2, 4) yield
                // only row 2. The out total stays 3 whatever the page.
                var page = dao.SearchAndList(new User { Username = prefix }, 0, 2, out total);
                Assert.Equal(3, total);
                Assert.Equal(new[] { prefix + "0", prefix + "1" }, page.Select(u => u.Username));
                page = dao.SearchAndList(new User { Username = prefix }, 2, 4, out total);
                Assert.Equal(3, total);
                Assert.Equal(prefix + "2", page.Single().Username);

                // FindAndList matches whole values: the shared e-mail, not the prefix.
                page = dao.FindAndList(new User { Email = email }, 1, 3, out total);
                Assert.Equal(3, total);
                Assert.Equal(new[] { prefix + "1", prefix + "2" }, page.Select(u => u.Username));
                // No username equals the bare prefix, so FindAndList returns an empty page and
                // sets total to 0.
                Assert.Empty(dao.FindAndList(new User { Username = prefix }, 0, 10, out total));
                Assert.Equal(0, total);
            }
            finally
            {
                DeleteUsers(users);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersPreferencesAndProfile()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new UsersDaoSp(reaper);
                // This user is never inserted. The preference calls are given only the username
                // object alongside the resource, module, zone and category ids.
                var user = new User { Username = TestDb.Unique("pref") };
                var res = new Resource { Id = 900001 };
                var mod = new Module { Id = 301 };
                var zone = new ZonaGeografica { Id = 7 };
                var cat = new Categoria { Id = 8 };
                reaper.BeginTransaction();
                Assert.Equal(1, dao.SaveZonePreference(res, mod, user, zone));
                // Saving an identical zone preference again affects no rows, so duplicates are not
                // added.
                Assert.Equal(0, dao.SaveZonePreference(res, mod, user, zone));
                Assert.Equal(1, dao.SaveCategoryPreference(res, mod, user, cat));
                // A different category id adds a second category row.
                Assert.Equal(1, dao.SaveCategoryPreference(res, mod, user, new Categoria { Id = 9 }));
                Assert.Equal(1, dao.DelZonePreference(res, mod, user, zone));
                Assert.Equal(0, dao.DelZonePreference(res, mod, user, zone));
                Assert.Equal(1, dao.DelCategoryPreference(res, mod, user, cat));
                Assert.Equal(1, dao.SaveZonePreference(res, mod, user, zone));
                // After the deletions and the re-save, the category 9 row and the zone row remain,
                // so DelProfile removes 2. Running it again removes 0.
                Assert.Equal(2, dao.DelProfile(user));
                Assert.Equal(0, dao.DelProfile(user));
                reaper.CommitTransaction();
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.Close();
            }
        }

        [Fact]
        public void UsersPersonalDataByUsername()
        {
            IConnectionReaper reaper = TestDb.Open();
            User user = null;
            try
            {
                string cf = TestDb.Unique("CF");
                reaper.BeginTransaction();
                // The Anagrafica is committed before the user exists. The constructor's last
                // argument is read back as DefaultResourceId.
                new PersonalDataDaoSp(reaper).Save(new Anagrafica("Anna", "Rossi", cf, "f.jpg", 5));
                reaper.CommitTransaction();
                // The user shares the fiscal code with the saved Anagrafica, which is the only
                // value linking the two.
                user = NewUser(reaper, TestDb.Unique("u"), cf: cf);

                // PersonalDataDaoSp.Get is given only a username and still finds the record. An
                // unknown username yields null.
                Anagrafica person = new PersonalDataDaoSp(reaper).Get(new User { Username = user.Username });
                Assert.Equal("Anna", person.Nome);
                Assert.Equal(cf, person.CodiceFiscale);
                Assert.Equal(5m, person.DefaultResourceId);
                Assert.Null(new PersonalDataDaoSp(reaper).Get(new User { Username = TestDb.Unique("none") }));
                // UsersDaoSp.Get also fills DatiAnagrafici from the same personal data.
                Assert.Equal("Rossi", new UsersDaoSp(reaper).Get(user).DatiAnagrafici.Cognome);
            }
            finally
            {
                reaper.RollBackTransaction();
                DeleteUsers(user);
                reaper.Close();
            }
        }

        [Fact]
        public void UsersTemporarySaveGetListDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new UsersTemporaryDaoSp(reaper);
                // The owner is never inserted. A random id in the upper int range keeps List from
                // picking up other tests' rows.
                var owner = new User { Id = new Random().Next(100000000, int.MaxValue) };
                var a = new UserTemporary { Username = TestDb.Unique("t"), Password = "x", User = owner };
                var b = new UserTemporary { Username = TestDb.Unique("t"), Password = "y", User = owner };
                reaper.BeginTransaction();
                // SaveOrUpdate returns the id. Once Id is set, saving again updates in place and
                // returns the same id.
                a.Id = dao.SaveOrUpdate(a);
                b.Id = dao.SaveOrUpdate(b);
                a.Password = "x2";
                Assert.Equal(a.Id, dao.SaveOrUpdate(a));
                reaper.CommitTransaction();

                var list = dao.List(new UserTemporary { User = owner });
                // List by owner returns both rows in the order they were created.
                Assert.Equal(new[] { a.Id, b.Id }, list.Select(t => t.Id));
                Assert.Equal(owner.Id, list[0].User.Id);
                Assert.NotEqual(DateTime.MinValue, list[0].Creation);

                // Get needs the username and the current password. The password from before the
                // update now matches nothing.
                UserTemporary read = dao.Get(new UserTemporary { Username = a.Username, Password = "x2" });
                Assert.Equal(a.Id, read.Id);
                Assert.Null(dao.Get(new UserTemporary { Username = a.Username, Password = "x" }));

                reaper.BeginTransaction();
                // Delete works with only the Id set. Deleting b a second time affects zero rows.
                Assert.Equal(1, dao.Delete(new UserTemporary { Id = a.Id }));
                Assert.Equal(1, dao.Delete(b));
                Assert.Equal(0, dao.Delete(b));
                reaper.CommitTransaction();
                Assert.Empty(dao.List(new UserTemporary { User = owner }));
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.Close();
            }
        }
    }
}
