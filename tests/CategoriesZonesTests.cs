/*
 * Creates categories, geographical zones, sources and contexts through test stored procedures,
 * then checks what the library's DAO classes list for them by name prefix, group, type, resource,
 * module and user. CategoriesZonesDb.Call runs one procedure on the reaper's own connection and
 * current transaction; Clean opens a separate connection and deletes by prefix. Each test draws a
 * unique prefix and random ids, so its rows can be told apart from other data. Qualifications,
 * preferences and importance changes are written inside committed transactions. In finally, each
 * test that opens transactions rolls back whatever is still open, undoes the links it made in a
 * new transaction, closes the reaper and cleans up by prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Dao.StoredProcedure;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.ZoneGeografiche;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;

namespace It.Tests
{
    /// <summary>
    /// The library never writes categories, zones, sources or contexts: the tests make theirs
    /// through the TEST_DOC_* procedures of db/04 and db/05 and remove them by name prefix.
    /// </summary>
    internal static class CategoriesZonesDb
    {
        /// <summary>
        /// Shared by every test, and possibly by tests running in parallel, so each use takes a
        /// lock on it.
        /// </summary>
        static readonly Random random = new Random();

        /// <summary>An id for a resource or module of the test's own.</summary>
        public static decimal UniqueId()
        {
            // Gives values from 1000000 up to int.MaxValue - 1, which keeps them clear of small
            // ids. Two calls can still return the same number.
            lock (random) return random.Next(1000000, int.MaxValue);
        }

        /// <summary>Calls a test procedure with its parameters (name, value, ...); returns its OUT @Id when withId.</summary>
        public static decimal Call(IConnectionReaper reaper, string procedure, bool withId, params object[] nameValues)
        {
            // The reaper must also implement IConnectionManager over SqlConnection and
            // SqlTransaction, or the cast throws InvalidCastException.
            var db = (IConnectionManager<SqlConnection, SqlTransaction>)reaper;
            // Runs on the test's open connection, inside the transaction in progress if any, so
            // the rows it writes share that transaction's commit or rollback.
            var cmd = new SqlCommand(procedure, db.getConnection(), db.getTransaction()) { CommandType = CommandType.StoredProcedure };
            for (int i = 0; i < nameValues.Length; i += 2)
                cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            SqlParameter id = cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            id.Precision = 18;
            id.Direction = ParameterDirection.Output;
            // The output @Id is declared with precision 18 for the procedures that set it, and
            // taken out again for procedures that have no such parameter.
            if (!withId) cmd.Parameters.Remove(id);
            cmd.ExecuteNonQuery();
            // Reads the OUT value set by the procedure. A NULL @Id would make the decimal cast
            // throw.
            return withId ? (decimal)id.Value : 0;
        }

        public static decimal Category(IConnectionReaper r, string name, object parent, object group)
        {
            // The hierarchy code is given the same value as the name, which the CodiceGerarchia
            // assertion in the first test relies on.
            return Call(r, "TEST_DOC_Categorie_INS", true, "@Denominazione", name, "@Codice_Gerarchia", name, "@Id_Padre", parent, "@Id_Gruppo", group);
        }

        public static decimal Zone(IConnectionReaper r, string name, decimal type, object parent)
        {
            return Call(r, "TEST_DOC_Zone_Geografiche_INS", true, "@Denominazione", name, "@Id_Tipo", type, "@Id_Padre", parent);
        }

        public static void Clean(string prefix)
        {
            IConnectionReaper r = TestDb.Open();
            // Deletes every test row whose name starts with the prefix. It runs on its own
            // connection, so it works even after the test's reaper is closed.
            try { Call(r, "TEST_DOC_Reference_DEL", false, "@Prefix", prefix); }
            finally { r.Close(); }
        }
    }

    public class CategoriesZonesTests
    {
        [Fact]
        public void CategoriesListByNameAndByGroup()
        {
            // All the names this test creates start with p, so List(p) sees only them.
            string p = TestDb.Unique("cz");
            decimal group = CategoriesZonesDb.UniqueId();
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                // b is a child of a, and both are placed in a group id that nothing else uses.
                decimal a = CategoriesZonesDb.Category(reaper, p + "A", null, group);
                decimal b = CategoriesZonesDb.Category(reaper, p + "B", a, group);
                var dao = new CategoriesDaoSp(reaper);

                // Expects exactly a then b, the order of the suffixes "A" and "B". A prefix that
                // no name has gives an empty list.
                Assert.Equal(new[] { a, b }, dao.List(p).Select(c => c.Id));
                Assert.Empty(dao.List(p + "none"));
                Assert.Contains(dao.List(), c => c.Id == b && c.Denominazione == p + "B");
                List<Categoria> inGroup = dao.List(group);
                Assert.Equal(new[] { a, b }, inGroup.Select(c => c.Id));
                Assert.Equal(a, inGroup[1].IdPadre);
                Assert.Equal(p + "B", inGroup[1].CodiceGerarchia);
                Assert.Equal("desc " + p + "B", inGroup[1].Descrizione);
                // A newly drawn group id has no categories unless it happens to repeat an earlier
                // one.
                Assert.Empty(dao.List(CategoriesZonesDb.UniqueId()));
            }
            finally { reaper.Close(); CategoriesZonesDb.Clean(p); }
        }

        [Fact]
        public void CategoriesOfResourceAndUserWithChildren()
        {
            string p = TestDb.Unique("cz");
            var res = new Resource { Id = CategoriesZonesDb.UniqueId() };
            var mod = new Module { Id = CategoriesZonesDb.UniqueId() };
            var user = new User { Username = p };
            IConnectionReaper reaper = TestDb.Open();
            // These stay null until created, so finally removes only the links that were actually
            // saved.
            Categoria parent = null, other = null;
            try
            {
                parent = new Categoria { Id = CategoriesZonesDb.Category(reaper, p + "P", null, null) };
                decimal child = CategoriesZonesDb.Category(reaper, p + "C", parent.Id, null);
                decimal grandChild = CategoriesZonesDb.Category(reaper, p + "G", child, null);
                other = new Categoria { Id = CategoriesZonesDb.Category(reaper, p + "O", null, null) };
                var dao = new CategoriesDaoSp(reaper);

                // No qualification on the module: every category is allowed.
                Assert.Contains(dao.List(res, mod), c => c.Id == child);

                reaper.BeginTransaction();
                var resources = new ResourcesDaoSp(reaper);
                resources.SaveCategoryQualification(res, mod, parent);
                resources.SaveCategoryQualification(res, mod, other);
                reaper.CommitTransaction();
                // Sorted before comparing, because only the set is checked and not the order the
                // DAO returns.
                Assert.Equal(new[] { parent.Id, other.Id }, dao.List(res, mod).Select(c => c.Id).OrderBy(i => i));
                // ListWithChilds adds the whole subtree under each qualified category: child and
                // grandChild come through parent.
                Assert.Equal(new[] { parent.Id, child, grandChild, other.Id }, dao.ListWithChilds(res, mod).Select(c => c.Id).OrderBy(i => i));
                // A user with no preference sees what the resource allows; with one, only that.
                Assert.Equal(2, dao.List(user, res, mod).Count);
                reaper.BeginTransaction();
                new UsersDaoSp(reaper).SaveCategoryPreference(res, mod, user, parent);
                reaper.CommitTransaction();
                // Once the preference on parent is saved, the user's list narrows to parent, and
                // parent's subtree in ListWithChilds.
                Assert.Equal(new[] { parent.Id }, dao.List(user, res, mod).Select(c => c.Id));
                Assert.Equal(new[] { parent.Id, child, grandChild }, dao.ListWithChilds(user, res, mod).Select(c => c.Id).OrderBy(i => i));
                Assert.Equal(p + "C", dao.ListWithChilds(user, res, mod).Single(c => c.Id == child).Denominazione);
            }
            finally
            {
                // Ends any transaction that a failed assertion left open between Begin and Commit
                // before the cleanup transaction starts.
                reaper.RollBackTransaction();
                reaper.BeginTransaction();
                var resources = new ResourcesDaoSp(reaper);
                // The preference was saved on parent, so it is deleted only when parent exists.
                if (parent != null) { resources.DelCategoryQualification(res, mod, parent); new UsersDaoSp(reaper).DelCategoryPreference(res, mod, user, parent); }
                if (other != null) resources.DelCategoryQualification(res, mod, other);
                reaper.CommitTransaction();
                reaper.Close();
                CategoriesZonesDb.Clean(p);
            }
        }

        [Fact]
        public void ZonesListByNameAndByType()
        {
            string p = TestDb.Unique("cz");
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                // Builds a three-level chain: town under province under region, each with its own
                // type number.
                decimal region = CategoriesZonesDb.Zone(reaper, p + "R", 4, null);
                decimal province = CategoriesZonesDb.Zone(reaper, p + "P", 3, region);
                decimal town = CategoriesZonesDb.Zone(reaper, p + "T", 1, province);
                var dao = new GeographicalZonesDaoSp(reaper);

                // Expects P, R, T order for the three zones, which is the alphabetical order of
                // the suffixes.
                Assert.Equal(new[] { province, region, town }, dao.List(p).Select(z => z.Id));
                Assert.Contains(dao.List(), z => z.Id == town);
                // Type filter is a comma-separated string. With types 3 and 4 it leaves out the
                // town, which has type 1.
                List<ZonaGeografica> byType = dao.List("3, 4", p);
                Assert.Equal(new[] { province, region }, byType.Select(z => z.Id));
                Assert.Equal(3m, byType[0].Tipo);
                Assert.Equal("desc " + p + "P", byType[0].Descrizione);
                // A null type list applies only the name prefix, so all three zones are returned.
                Assert.Equal(3, dao.List((string)null, p).Count);
            }
            finally { reaper.Close(); CategoriesZonesDb.Clean(p); }
        }

        [Fact]
        public void ZonesOfResourceAndUserWithChildrenOfEveryType()
        {
            string p = TestDb.Unique("cz");
            var res = new Resource { Id = CategoriesZonesDb.UniqueId() };
            var mod = new Module { Id = CategoriesZonesDb.UniqueId() };
            var user = new User { Username = p };
            // Collects the top-level zones as they are qualified, so finally can delete exactly
            // those links.
            var top = new List<ZonaGeografica>();
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                // Two regions, each with provinces, a union and a town; a union, an administrative
                // and a social-cultural zone of their own, each with one element.
                decimal r1 = CategoriesZonesDb.Zone(reaper, p + "R1", 4, null);
                decimal p1 = CategoriesZonesDb.Zone(reaper, p + "P1", 3, r1);
                decimal u1 = CategoriesZonesDb.Zone(reaper, p + "U1", 2, p1);
                decimal t1 = CategoriesZonesDb.Zone(reaper, p + "T1", 1, u1);
                decimal r2 = CategoriesZonesDb.Zone(reaper, p + "R2", 4, null);
                decimal p2 = CategoriesZonesDb.Zone(reaper, p + "P2", 3, r2);
                decimal u2 = CategoriesZonesDb.Zone(reaper, p + "U2", 2, null);
                decimal t2 = CategoriesZonesDb.Zone(reaper, p + "T2", 1, u2);
                decimal a = CategoriesZonesDb.Zone(reaper, p + "A", 6, null);
                decimal a1 = CategoriesZonesDb.Zone(reaper, p + "A1", 6, a);
                decimal s = CategoriesZonesDb.Zone(reaper, p + "S", 7, null);
                decimal s1 = CategoriesZonesDb.Zone(reaper, p + "S1", 7, s);
                // Order is r1, r2, u2, a, s, so top[1] is r2, the zone the user preference uses
                // below.
                foreach (decimal id in new[] { r1, r2, u2, a, s }) top.Add(new ZonaGeografica { Id = id });

                reaper.BeginTransaction();
                var resources = new ResourcesDaoSp(reaper);
                foreach (var z in top) resources.SaveZoneQualification(res, mod, z);
                reaper.CommitTransaction();
                var dao = new GeographicalZonesDaoSp(reaper);

                Assert.Equal(new[] { r1, r2, u2, a, s }.OrderBy(i => i), dao.List(res, mod).Select(z => z.Id).OrderBy(i => i));
                List<ZonaGeografica> all = dao.ListWithChilds(res, mod);
                Assert.Equal(new[] { r1, p1, u1, t1, r2, p2, u2, t2, a, a1, s, s1 }.OrderBy(i => i), all.Select(z => z.Id).OrderBy(i => i));
                // The five qualified zones are expected first, ahead of their descendants.
                Assert.Equal(new[] { r1, r2, u2, a, s }.OrderBy(i => i), all.Take(5).Select(z => z.Id).OrderBy(i => i));

                reaper.BeginTransaction();
                new UsersDaoSp(reaper).SaveZonePreference(res, mod, user, top[1]);
                reaper.CommitTransaction();
                Assert.Equal(new[] { r2 }, dao.List(user, res, mod).Select(z => z.Id));
                // The preference on r2 gives r2 and its only descendant p2. t2 hangs under u2, not
                // r2.
                Assert.Equal(new[] { r2, p2 }, dao.ListWithChilds(user, res, mod).Select(z => z.Id));
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.BeginTransaction();
                var resources = new ResourcesDaoSp(reaper);
                foreach (var z in top) resources.DelZoneQualification(res, mod, z);
                // top[1] exists only if at least two zones were added, which is the case in which
                // the preference may have been saved.
                if (top.Count > 1) new UsersDaoSp(reaper).DelZonePreference(res, mod, user, top[1]);
                reaper.CommitTransaction();
                reaper.Close();
                CategoriesZonesDb.Clean(p);
            }
        }

        [Fact]
        public void SourcesListAllByTypeAndByName()
        {
            string p = TestDb.Unique("cz");
            // A random source type, so List(type) returns only the two sources made here.
            decimal type = CategoriesZonesDb.UniqueId();
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                decimal a = CategoriesZonesDb.Call(reaper, "TEST_DOC_Fonti_INS", true, "@Denominazione", p + "A", "@Web_Site_Url", "http://a.example", "@Id_Tipo", type);
                // Null URL travels as DBNull, and the assertion on byName[1] below expects
                // WebSiteUrl to read back as null.
                decimal b = CategoriesZonesDb.Call(reaper, "TEST_DOC_Fonti_INS", true, "@Denominazione", p + "B", "@Web_Site_Url", null, "@Id_Tipo", type);
                var dao = new SourcesDaoSp(reaper);

                Assert.Contains(dao.List(), f => f.Id == a && f.Denominazione == p + "A");
                Assert.Equal(new[] { a, b }, dao.List(type).Select(f => f.Id));
                List<Fonte> byName = dao.List(p);
                Assert.Equal(new[] { a, b }, byName.Select(f => f.Id));
                Assert.Equal("http://a.example", byName[0].WebSiteUrl);
                Assert.Null(byName[1].WebSiteUrl);
                Assert.Equal("desc " + p + "B", byName[1].Descrizione);
                Assert.Contains(dao.List((string)null), f => f.Id == b);
            }
            finally { reaper.Close(); CategoriesZonesDb.Clean(p); }
        }

        [Fact]
        public void ContextsImportanceAndContextOfResource()
        {
            string p = TestDb.Unique("cz");
            decimal type = CategoriesZonesDb.UniqueId(), resource = CategoriesZonesDb.UniqueId();
            IConnectionReaper reaper = TestDb.Open();
            var docs = new List<Documento>();
            try
            {
                // Ties the context to a fresh resource id, so getContextByResource finds it and an
                // unused id gives null.
                decimal context = CategoriesZonesDb.Call(reaper, "TEST_DOC_Contesti_INS", true, "@Denominazione", p, "@Resource_Id", resource, "@Id_Relazione", 1m);
                var dao = new ContextsDaoSp(reaper);
                Assert.Equal(context, dao.getContextByResource(resource).Id);
                Assert.Null(dao.getContextByResource(CategoriesZonesDb.UniqueId()));
                // With no document in the context yet, the expected maximum is the string "0".
                Assert.Equal("0", dao.LoadMaxImportance(context, type));

                reaper.BeginTransaction();
                var documents = new DocumentsDaoSp(reaper);
                for (int i = 0; i < 2; i++)
                {
                    // Documents carry the random type, so LoadMaxImportance(context, type) sees
                    // only these two.
                    Documento doc = documents.Save(DocumentsTests.NewDocument(type));
                    docs.Add(doc);
                    documents.SaveContextsOfDocument(new List<DocumentoContesto> { new DocumentoContesto { IdDocumento = doc.Id, IdContesto = context, Pubblicato = true } }, doc);
                }
                dao.SaveImportance(new DocumentoContesto { IdDocumento = docs[0].Id, IdContesto = context, Importanza = "2" });
                dao.SaveImportance(new DocumentoContesto { IdDocumento = docs[1].Id, IdContesto = context, Importanza = "10" });
                reaper.CommitTransaction();
                // As strings "2" sorts after "10". Expecting "10" shows the maximum is taken by
                // numeric value.
                Assert.Equal("10", dao.LoadMaxImportance(context, type));

                // The first document takes slot 10 and the second gets 2; then the second moves to
                // an empty slot (no document to swap with).
                reaper.BeginTransaction();
                dao.SwitchImportance(new DocumentoContesto { IdDocumento = docs[0].Id, IdContesto = context, Importanza = "10" },
                                     new DocumentoContesto { IdDocumento = docs[1].Id, IdContesto = context, Importanza = "2" });
                reaper.CommitTransaction();
                Assert.Equal("2", documents.LoadContextsOfDocument(docs[1]).Single().Importanza);
                Assert.Equal("10", documents.LoadContextsOfDocument(docs[0]).Single().Importanza);
                reaper.BeginTransaction();
                dao.SwitchImportance(new DocumentoContesto { IdDocumento = docs[1].Id, IdContesto = context, Importanza = "30" },
                                     new DocumentoContesto { IdDocumento = 0, IdContesto = context, Importanza = "2" });
                reaper.CommitTransaction();
                // docs[1] now holds 30, above docs[0]'s 10, which the switch leaves unchanged.
                Assert.Equal("30", dao.LoadMaxImportance(context, type));
                Assert.Equal("10", documents.LoadContextsOfDocument(docs[0]).Single().Importanza);
            }
            finally
            {
                reaper.RollBackTransaction();
                reaper.BeginTransaction();
                // Only documents that were actually saved are in docs, so a failure partway
                // through deletes no more than exists.
                foreach (var d in docs) new DocumentsDaoSp(reaper).Delete(d);
                reaper.CommitTransaction();
                reaper.Close();
                CategoriesZonesDb.Clean(p);
            }
        }
    }
}
