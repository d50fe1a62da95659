/*
 * Tests the messaging DAOs against the test database: a feed per resource, web-mail accounts,
 * calendar and contacts accounts, and their collections. Each test opens its own connection and
 * keys its rows by random ids from MessagingIds.Unique, so other tests' users and resources are
 * unlikely to match. Every write runs in a transaction committed by MessagingIds.Write. Saves
 * return the row's id, which the tests store back on the object so later updates and deletes hit
 * the same row. Where rows remain at the end, finally deletes them and then closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Agenda;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Msg;
using It.Garvanex.Db.Documentale.Model.Domain.WebMails;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;

namespace It.Tests
{
    /// <summary>Ids of the tests' own, so that users and resources of other tests never match.</summary>
    static class MessagingIds
    {
        /// <summary>
        /// Shared by all messaging tests. The lock in Unique guards it, because xUnit can run test
        /// classes in parallel.
        /// </summary>
        static readonly Random random = new Random();

        public static decimal Unique()
        {
            // Ids run from 800000000001 up to 802147483646, a range apart from the measure tests'
            // resource ids.
            lock (random)
                return 800000000000m + random.Next(1, int.MaxValue);
        }

        /// <summary>Runs a write of the DAO in its own committed transaction.</summary>
        public static T Write<T>(IConnectionReaper reaper, Func<T> write)
        {
            // Commits once the write returns and hands back its result, which the tests use as a
            // saved id or a deleted-row count.
            reaper.BeginTransaction();
            T result = write();
            reaper.CommitTransaction();
            return result;
        }
    }

    public class MessagingFeedsTests
    {
        [Fact]
        public void SaveThenGetKeepsOneFeedPerResource()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new FeedsDaoSp(reaper);
                var res = new Resource { Id = MessagingIds.Unique() };
                // A new resource has no feed, so Get returns null.
                Assert.Null(dao.Get(res));

                decimal id = MessagingIds.Write(reaper, () => dao.Save(new Feed { Res = res.Id, Feeds = "<a/>" }));
                Feed got = dao.Get(res);
                Assert.Equal(id, got.Id);
                Assert.Equal(res.Id, got.Res);
                Assert.Equal("<a/>", got.Feeds);

                // Saved again without its id, the resource's feed is updated rather than doubled.
                Assert.Equal(id, MessagingIds.Write(reaper, () => dao.Save(new Feed { Res = res.Id, Feeds = "<b/>" })));
                // With the id given, the same row is updated, and Get returns the content of this
                // last save.
                Assert.Equal(id, MessagingIds.Write(reaper, () => dao.Save(new Feed { Id = id, Res = res.Id, Feeds = "<c/>" })));
                Assert.Equal("<c/>", dao.Get(res).Feeds);
            }
            finally { reaper.Close(); }
        }
    }

    public class MessagingWebMailTests
    {
        /// <summary>
        /// Builds an account whose password is derived from its address, so each row's password can
        /// be checked against its address.
        /// </summary>
        static WebMail Mail(decimal user, decimal? resource, string email)
        {
            return new WebMail
            {
                User = new User { Id = user },
                Resource = new Resource { Id = resource },
                Email = email,
                Password = "pw-" + email,
                Imap = "imap.example.org",
                Port = 993,
                SSL = true
            };
        }

        [Fact]
        public void SaveGetUpdateAndDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new WebMailDaoSp(reaper);
                decimal user = MessagingIds.Unique(), resource = MessagingIds.Unique();
                WebMail wm = Mail(user, resource, TestDb.Unique("a") + "@example.org");
                // SaveOrUpdate returns the new id. Storing it on wm makes the later save update
                // that row, as the equal id returned at the update shows.
                wm.Id = MessagingIds.Write(reaper, () => dao.SaveOrUpdate(wm));

                WebMail got = dao.Get(new WebMail { Id = wm.Id });
                // All stored fields are compared in one array assert, in a fixed order of id,
                // user, resource, address, password, server, port and SSL.
                Assert.Equal(new object[] { wm.Id, user, resource, wm.Email, wm.Password, "imap.example.org", (object)993, true },
                    new object[] { got.Id, got.User.Id, got.Resource.Id, got.Email, got.Password, got.Imap, got.Port, got.SSL });

                // Clearing the port and turning SSL off checks that a null and a false are written
                // on update, rather than the old values kept.
                wm.Port = null;
                wm.SSL = false;
                Assert.Equal(wm.Id, MessagingIds.Write(reaper, () => dao.SaveOrUpdate(wm)));
                // A lookup by resource and user finds the same account by another key.
                got = dao.Get(new Resource { Id = resource }, new User { Id = user });
                Assert.Equal(wm.Id, got.Id);
                Assert.Null(got.Port);
                Assert.False(got.SSL);

                // Delete returns the number of rows removed, as a decimal.
                Assert.Equal(1m, MessagingIds.Write(reaper, () => dao.Delete(wm)));
                Assert.Null(dao.Get(wm));
                // Deleting it again is harmless: nothing is left to delete.
                Assert.Equal(0m, MessagingIds.Write(reaper, () => dao.Delete(wm)));
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void FindAndListFiltersByUserResourceAndAddress()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new WebMailDaoSp(reaper);
            var made = new List<WebMail>();
            try
            {
                decimal user = MessagingIds.Unique(), resource = MessagingIds.Unique();
                string tag = TestDb.Unique("m");
                // Three accounts: the user on the resource, the same user on no resource, and
                // another user on the resource.
                made.Add(Mail(user, resource, tag + "-one@example.org"));
                made.Add(Mail(user, null, tag + "-two@example.org"));
                made.Add(Mail(MessagingIds.Unique(), resource, tag + "-three@example.org"));
                foreach (WebMail wm in made)
                    wm.Id = MessagingIds.Write(reaper, () => dao.SaveOrUpdate(wm));

                // A resource without id matches any resource, so both of the user's accounts come
                // back in saved order, with passwords left out of the listing.
                List<WebMail> mine = dao.FindAndList(new WebMail { User = new User { Id = user }, Resource = new Resource() });
                Assert.Equal(new[] { made[0].Id, made[1].Id }, mine.Select(w => w.Id));
                Assert.All(mine, w => Assert.Null(w.Password));

                // User 0 means any user.
                List<WebMail> onResource = dao.FindAndList(new WebMail { User = new User(), Resource = new Resource { Id = resource } });
                Assert.Equal(new[] { made[0].Id, made[2].Id }, onResource.Select(w => w.Id));

                // A user's account on no resource is found with a resource without id.
                Assert.Equal(made[1].Id, dao.Get(new Resource(), new User { Id = user }).Id);

                // The address fragment matches only the second account, so the address is matched
                // on part of its text.
                List<WebMail> byAddress = dao.FindAndList(new WebMail { User = new User(), Resource = new Resource(), Email = tag + "-tw" });
                Assert.Equal(made[1].Id, byAddress.Single().Id);

            }
            finally
            {
                // Only accounts that were actually saved are deleted. If a save failed, the later
                // accounts still have a null Id and are skipped.
                foreach (WebMail wm in made.Where(w => w.Id.HasValue))
                    MessagingIds.Write(reaper, () => dao.Delete(wm));
                reaper.Close();
            }
        }
        [Fact]
        public void FindAndListExtendedToResourceAddsItsNameAndDescription()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new WebMailDaoSp(reaper);
            var made = new List<WebMail>();
            try
            {
                // The resource is made as a caller would, through the users area's DAO (it has no
                // delete, so the resource of its own name stays behind).
                var resources = new ResourcesDaoSp(reaper);
                string name = TestDb.Unique("res");
                // The save gives no id back here, so the resource's id is read back by listing on
                // its unique name.
                MessagingIds.Write(reaper, () => resources.Save(new Resource { Name = name, Description = "desc " + name }));
                decimal? resource = resources.List(new Resource { Name = name }).Single().Id;

                decimal user = MessagingIds.Unique();
                made.Add(Mail(user, resource, name + "-a@example.org"));
                made.Add(Mail(user, null, name + "-b@example.org"));
                foreach (WebMail wm in made)
                    wm.Id = MessagingIds.Write(reaper, () => dao.SaveOrUpdate(wm));

                List<WebMail> mine = dao.FindAndListExtendedToResource(new WebMail { User = new User { Id = user }, Resource = new Resource() });
                Assert.Equal(new[] { made[0].Id, made[1].Id }, mine.Select(w => w.Id));
                WebMail onResource = mine.Single(w => w.Id == made[0].Id);
                // The extended listing fills in the resource's name and description. For the
                // account with no resource the name stays null.
                Assert.Equal(new[] { name, "desc " + name }, new[] { onResource.Resource.Name, onResource.Resource.Description });
                Assert.Null(mine.Single(w => w.Id == made[1].Id).Resource.Name);

                // An unset user (id 0) means any user, as in FindAndList.
                WebMail found = dao.FindAndListExtendedToResource(new WebMail { User = new User(), Resource = new Resource { Id = resource } }).Single();
                Assert.Equal(new object[] { made[0].Id, user, name }, new object[] { found.Id, found.User.Id, found.Resource.Name });
            }
            finally
            {
                foreach (WebMail wm in made.Where(w => w.Id.HasValue))
                    MessagingIds.Write(reaper, () => dao.Delete(wm));
                reaper.Close();
            }
        }
    }

    public class MessagingCalAndCardTests
    {
        [Fact]
        public void SaveGetUpdateAndDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new CalAndCardDaoSp(reaper);
                var user = new User { Id = MessagingIds.Unique() };
                // ServerId is given as 7 and is compared to the decimal 7m when read back.
                var c = new CalAndCard { User = user, ServerId = 7, Username = TestDb.Unique("u"), Password = "secret" };
                c.Id = MessagingIds.Write(reaper, () => dao.SaveOrUpdate(c));

                CalAndCard got = dao.Get(new CalAndCard { Id = c.Id });
                Assert.Equal(new object[] { c.Id, user.Id, 7m, c.Username, "secret" },
                    new object[] { got.Id, got.User.Id, got.ServerId, got.Username, got.Password });

                c.Password = "changed";
                Assert.Equal(c.Id, MessagingIds.Write(reaper, () => dao.SaveOrUpdate(c)));
                // A lookup by user returns that user's account, with the changed password.
                got = dao.Get(user);
                Assert.Equal(c.Id, got.Id);
                Assert.Equal("changed", got.Password);

                Assert.Equal(1m, MessagingIds.Write(reaper, () => dao.Delete(c)));
                Assert.Null(dao.Get(user));
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void FindAndListFiltersByUserAndUsername()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new CalAndCardDaoSp(reaper);
            var user = new User { Id = MessagingIds.Unique() };
            string tag = TestDb.Unique("l");
            var made = new[]
            {
                new CalAndCard { User = user, ServerId = 1, Username = tag + "-a", Password = "p" },
                new CalAndCard { User = user, ServerId = 2, Username = tag + "-b", Password = "p" },
                new CalAndCard { User = new User { Id = MessagingIds.Unique() }, ServerId = 1, Username = tag + "-c", Password = "p" }
            };
            try
            {
                foreach (CalAndCard c in made)
                    c.Id = MessagingIds.Write(reaper, () => dao.SaveOrUpdate(c));

                // Listing by user returns that user's two accounts in saved order, with their
                // server ids and without passwords.
                List<CalAndCard> mine = dao.FindAndList(new CalAndCard { User = user });
                Assert.Equal(new[] { made[0].Id, made[1].Id }, mine.Select(c => c.Id));
                Assert.Equal(new decimal?[] { 1, 2 }, mine.Select(c => c.ServerId));
                Assert.All(mine, c => Assert.Null(c.Password));

                Assert.Equal(made[1].Id, dao.FindAndList(new CalAndCard { User = user, Username = tag + "-b" }).Single().Id);
                // A user with no id matches any user, so the username alone selects the other
                // user's account.
                Assert.Equal(made[2].Id, dao.FindAndList(new CalAndCard { User = new User(), Username = tag + "-c" }).Single().Id);
            }
            finally
            {
                foreach (CalAndCard c in made.Where(c => c.Id.HasValue))
                    MessagingIds.Write(reaper, () => dao.Delete(c));
                reaper.Close();
            }
        }

        [Fact]
        public void AWriteRolledBackLeavesNothing()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new CalAndCardDaoSp(reaper);
                var user = new User { Id = MessagingIds.Unique() };
                // The transaction is opened by hand so it can be rolled back instead of committed.
                reaper.BeginTransaction();
                decimal id = dao.SaveOrUpdate(new CalAndCard { User = user, Username = "x" });
                reaper.RollBackTransaction();
                // After the rollback, neither the returned id nor the user finds a row, so the
                // insert did not survive.
                Assert.Null(dao.Get(new CalAndCard { Id = id }));
                Assert.Null(dao.Get(user));
            }
            finally { reaper.Close(); }
        }
    }

    public class MessagingCollectionsTests
    {
        [Fact]
        public void SaveGetListUpdateAndDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new CalAndCardCollectionsDaoSp(reaper);
            // The owner id is random and is never saved as an account. The collections only refer
            // to it.
            var owner = new CalAndCard { Id = MessagingIds.Unique() };
            var made = new[]
            {
                new Collection { Owner = owner, Url = "https://dav.example.org/cal/", Name = "b-calendar", ReadOnly = true, RefreshTime = new TimeSpan(1, 30, 15), Type = 1 },
                new Collection { Owner = owner, Url = "https://dav.example.org/card/", Name = "a-contacts", RefreshTime = TimeSpan.FromMinutes(5), Type = 2 },
                new Collection { Owner = owner, Url = "https://dav.example.org/x/", Name = "c-untyped", RefreshTime = TimeSpan.Zero }
            };
            try
            {
                foreach (Collection c in made)
                    c.Id = MessagingIds.Write(reaper, () => dao.SaveOrUpdate(c));

                Collection got = dao.Get(new Collection { Id = made[0].Id });
                Assert.Equal(new object[] { made[0].Id, owner.Id, made[0].Url, "b-calendar", true, new TimeSpan(1, 30, 15), 1 },
                    new object[] { got.Id, got.Owner.Id, got.Url, got.Name, got.ReadOnly, got.RefreshTime, got.Type });

                // Type 0 means any type, and a collection saved with type 0 reads back as 0.
                List<Collection> all = dao.FindAndList(new Collection { Owner = owner });
                // Expects the listing sorted by name, so the order is the second, first and third
                // collection saved.
                Assert.Equal(new[] { made[1].Id, made[0].Id, made[2].Id }, all.Select(c => c.Id));
                Assert.Equal(new[] { 2, 1, 0 }, all.Select(c => c.Type));
                Assert.Equal(made[1].Id, dao.FindAndList(new Collection { Owner = owner, Type = 2 }).Single().Id);

                made[1].ReadOnly = true;
                made[1].Name = "d-contacts";
                // An update of ReadOnly and Name keeps the id, and the reload shows both new
                // values.
                Assert.Equal(made[1].Id, MessagingIds.Write(reaper, () => dao.SaveOrUpdate(made[1])));
                got = dao.Get(made[1]);
                Assert.True(got.ReadOnly);
                Assert.Equal("d-contacts", got.Name);

                Assert.Equal(1m, MessagingIds.Write(reaper, () => dao.Delete(made[1])));
                Assert.Null(dao.Get(made[1]));
                // A second delete finds nothing and returns 0.
                Assert.Equal(0m, MessagingIds.Write(reaper, () => dao.Delete(made[1])));
                // The id is cleared so the finally block skips this already deleted collection.
                made[1].Id = null;
            }
            finally
            {
                foreach (Collection c in made.Where(c => c.Id.HasValue))
                    MessagingIds.Write(reaper, () => dao.Delete(c));
                reaper.Close();
            }
        }
    }
}
