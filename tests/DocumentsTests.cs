/*
 * Integration tests for the document DAOs (DocumentsDaoSp, PressAndCoDaoSp, ObjectsDaoSp) against
 * the database opened by TestDb. Each test runs inside WithDocuments, which passes an open reaper
 * and a list to the test body and, afterwards, deletes every document in that list and closes the
 * reaper. Test bodies bracket their writes with BeginTransaction and CommitTransaction and read
 * back after the commit. Categories and zones come from CategoriesZonesDb under a unique prefix
 * and are removed with Clean once the documents are gone.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Dao.StoredProcedure;
using Intranet.Model.Domain.Dao.StoredProcedure.UnifiedView;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.Objects;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.View.Objects;
using Intranet.Model.View.PressAndCo;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;
using Object = Intranet.Model.Domain.Objects.Object;

namespace It.Tests
{
    public class DocumentsTests
    {
        /// <summary>
        /// Fixed state 1, resource 5 and a source with author, page 12 and a timed issue date; the
        /// save and load tests check these exact values.
        /// </summary>
        internal static Documento NewDocument(decimal type)
        {
            return new Documento
            {
                IdStato = new DocumentoStato { Id = 1 },
                IdTipologia = new DocumentoTipologia { Id = type },
                IdResource = new Resource { Id = 5 },
                Provenienza = new Provenienza { Autore = "Rossi", Pagina = 12, DataEmissione = new DateTime(2024, 3, 4, 10, 30, 0) }
            };
        }

        /// <summary>
        /// The relation id chooses which slot the object fills, and the importance may be null. The
        /// abstract is built as "abs " plus the title so a later load can check it.
        /// </summary>
        static DocumentoObject Obj(decimal doc, string title, decimal relation, string importance)
        {
            return new DocumentoObject { IdDocumento = doc, IdRelazione = relation, Importanza = importance, IdObject = new Object { Title = title, Abstract = "abs " + title, Type = 2, SearchKeys = "k" } };
        }

        /// <summary>Runs body with an open reaper and the documents it makes, deleted afterwards.</summary>
        static void WithDocuments(Action<IConnectionReaper, List<Documento>> body)
        {
            IConnectionReaper reaper = TestDb.Open();
            var docs = new List<Documento>();
            try { body(reaper, docs); }
            finally
            {
                // Rolls back first, so that a body that threw mid-transaction leaves no
                // half-written rows; the deletes then run in a transaction of their own.
                reaper.RollBackTransaction();
                reaper.BeginTransaction();
                // Only documents the body added to the list are deleted, so the body must add each
                // saved document right after saving it.
                foreach (var d in docs) new DocumentsDaoSp(reaper).Delete(d);
                reaper.CommitTransaction();
                reaper.Close();
            }
        }

        [Fact]
        public void DocumentsSaveLoadSourceAndDelete()
        {
            WithDocuments((reaper, docs) =>
            {
                var dao = new DocumentsDaoSp(reaper);
                reaper.BeginTransaction();
                Documento doc = dao.Save(NewDocument(7));
                docs.Add(doc);
                reaper.CommitTransaction();
                // Save returns the document with the id assigned by the database.
                Assert.NotEqual(0m, doc.Id);

                Documento loaded = dao.Load(doc.Id);
                Assert.Equal(7m, loaded.IdTipologia.Id);
                Assert.Equal(5m, loaded.IdResource.Id);
                Assert.Equal("Rossi", loaded.Provenienza.Autore);
                Assert.Equal(12, loaded.Provenienza.Pagina);
                Assert.Equal(new DateTime(2024, 3, 4, 10, 30, 0), loaded.Provenienza.DataEmissione);
                // DataTermine was never set, so it was written as null and reads back as MinValue.
                Assert.Equal(DateTime.MinValue, loaded.Provenienza.DataTermine);

                // Saving again updates the same row; the source is then rewritten on its own.
                reaper.BeginTransaction();
                loaded.IdStato.Id = 3;
                Assert.Equal(doc.Id, dao.Save(loaded).Id);
                // Sets a source of 9, a null author and page 0 on the same document; the asserts
                // below show that 0 reads back as 0 and null as null.
                dao.SaveDocumentSource(new Provenienza { IdDocumento = doc.Id, IdFonte = 9, Autore = null, Pagina = 0, DataTermine = new DateTime(2024, 5, 6) });
                reaper.CommitTransaction();
                Assert.Equal(3m, dao.Load(doc.Id).IdStato.Id);
                Provenienza src = dao.LoadDocumentSource(doc);
                Assert.Equal(9m, src.IdFonte);
                Assert.Null(src.Autore);
                Assert.Equal(0, src.Pagina);
                Assert.Equal(new DateTime(2024, 5, 6), src.DataTermine);

                reaper.BeginTransaction();
                dao.Delete(doc);
                reaper.CommitTransaction();
                // After Delete, both the document and its source load as null.
                Assert.Null(dao.Load(doc.Id));
                Assert.Null(dao.LoadDocumentSource(doc));
            });
        }

        [Fact]
        public void DocumentsAuthorsAndContexts()
        {
            WithDocuments((reaper, docs) =>
            {
                var dao = new DocumentsDaoSp(reaper);
                reaper.BeginTransaction();
                Documento doc = dao.Save(NewDocument(7));
                docs.Add(doc);
                // Two authors with different fiscal codes on one document.
                dao.SaveDocumentAuthor(new DocumentoAutore { IdDocumento = doc.Id, CfAutore = "RSSMRA80A01H501U" });
                dao.SaveDocumentAuthor(new DocumentoAutore { IdDocumento = doc.Id, CfAutore = "VRDLGU80A01H501U" });
                var contexts = new List<DocumentoContesto>
                {
                    new DocumentoContesto { IdDocumento = doc.Id, IdContesto = 901, Pubblicato = true, DataPubblicazioneInizio = new DateTime(2024, 1, 2, 8, 0, 0) },
                    new DocumentoContesto { IdDocumento = doc.Id, IdContesto = 902, Pubblicato = false }
                };
                // SaveContextsOfDocument returns the same list instance it was given.
                Assert.Same(contexts, dao.SaveContextsOfDocument(contexts, doc));
                reaper.CommitTransaction();

                List<DocumentoContesto> loaded = dao.LoadContextsOfDocument(doc);
                Assert.Equal(new[] { 901m, 902m }, loaded.Select(c => c.IdContesto));
                Assert.True(loaded[0].Pubblicato);
                Assert.False(loaded[1].Pubblicato);
                Assert.Equal(new DateTime(2024, 1, 2, 8, 0, 0), loaded[0].DataPubblicazioneInizio);
                // The second context had no publication start date, so it reads back as MinValue.
                Assert.Equal(DateTime.MinValue, loaded[1].DataPubblicazioneInizio);

                // An author without fiscal code is refused.
                reaper.BeginTransaction();
                Assert.Throws<SqlException>(() => dao.SaveDocumentAuthor(new DocumentoAutore { IdDocumento = doc.Id }));
                // Closes the failed transaction. The document committed earlier stays and is
                // removed by WithDocuments.
                reaper.RollBackTransaction();
            });
        }

        [Fact]
        public void DocumentsCategoriesAndZones()
        {
            // The prefix names every category and zone made here, so that Clean(p) in the finally
            // can remove them. The group id is unique to this run.
            string p = TestDb.Unique("dc");
            decimal group = CategoriesZonesDb.UniqueId();
            try
            {
                WithDocuments((reaper, docs) =>
                {
                    // c2 is a child of c1. c3 is in the same group but is never linked, so that
                    // the check list below has one false entry.
                    decimal c1 = CategoriesZonesDb.Category(reaper, p + "1", null, group);
                    decimal c2 = CategoriesZonesDb.Category(reaper, p + "2", c1, group);
                    decimal c3 = CategoriesZonesDb.Category(reaper, p + "3", null, group);
                    decimal z1 = CategoriesZonesDb.Zone(reaper, p + "Z1", 3, null);
                    decimal z2 = CategoriesZonesDb.Zone(reaper, p + "Z2", 1, z1);
                    var dao = new DocumentsDaoSp(reaper);
                    var pac = new PressAndCoDaoSp(reaper);
                    reaper.BeginTransaction();
                    Documento doc = dao.Save(NewDocument(7));
                    docs.Add(doc);
                    dao.SaveCategoriesOfDocument(new[] { c1, c2 }.Select(c => new DocumentoCategoria { IdDocumento = doc.Id, IdCategoria = c }).ToList());
                    pac.SaveZonesOfDocument(new[] { z1, z2 }.Select(z => new DocumentoZona { IdDocumento = doc.Id, IdZona = z }).ToList());
                    reaper.CommitTransaction();

                    List<DocCategoria> cats = dao.LoadCategoriesOfDocument(doc);
                    Assert.Equal(new[] { c1, c2 }, cats.Select(c => c.Id));
                    Assert.Equal(c1, cats[1].IdPadre);
                    Assert.Equal(p + "2", cats[1].CodiceGerarchia);
                    // The group has three categories: c1 and c2 are linked and flagged true, c3 is
                    // not and is flagged false.
                    Assert.Equal(new[] { true, true, false }, pac.LoadCategoriesOfDocument(doc, new GruppoCategorie { Id = group }).Select(c => c.Check));
                    Assert.Equal(new[] { z1, z2 }, dao.LoadZonesOfDocument(doc).Select(z => z.Id));
                    // Zone descriptions are expected to be "desc " plus the zone name.
                    Assert.Equal("desc " + p + "Z2", pac.LoadZonesOfDocument(doc)[1].Descrizione);

                    reaper.BeginTransaction();
                    // Categories are deleted through one DAO and zones through the other, and the
                    // loads below cross over, so both DAOs work on the same links.
                    pac.DelCategoriesOfDocument(new List<DocumentoCategoria> { new DocumentoCategoria { IdDocumento = doc.Id, IdCategoria = c1 } });
                    dao.DelZonesOfDocument(new List<DocumentoZona> { new DocumentoZona { IdDocumento = doc.Id, IdZona = z2 } });
                    reaper.CommitTransaction();
                    Assert.Equal(new[] { c2 }, dao.LoadCategoriesOfDocument(doc).Select(c => c.Id));
                    Assert.Equal(new[] { z1 }, pac.LoadZonesOfDocument(doc).Select(z => z.Id));
                });
            }
            finally { CategoriesZonesDb.Clean(p); }
        }

        [Fact]
        public void DocumentsObjectsTextsLinksAndFiles()
        {
            WithDocuments((reaper, docs) =>
            {
                var dao = new DocumentsDaoSp(reaper);
                var objects = new ObjectsDaoSp(reaper);
                reaper.BeginTransaction();
                Documento doc = dao.Save(NewDocument(7));
                docs.Add(doc);
                // Creates the three objects and links them with relations 10, 20 and 30. The
                // returned list keeps that order, so the ids are read by index.
                var saved = dao.SaveObjectsInDocument(new List<DocumentoObject> { Obj(doc.Id, "title", 10, "1"), Obj(doc.Id, "link", 20, null), Obj(doc.Id, "file", 30, "3") });
                decimal title = saved[0].IdObject.Id, link = saved[1].IdObject.Id, file = saved[2].IdObject.Id;
                // Stored procedures called directly give the link object a URL and the file object
                // a file record.
                CategoriesZonesDb.Call(reaper, "TEST_DOC_Objects_X_URLs_INS", false, "@Id_Object", link, "@Scheme", "http", "@Scheme_specific_part", "//x.example/a", "@URL", "http://x.example/a");
                CategoriesZonesDb.Call(reaper, "TEST_DOC_Objects_X_Files_INS", false, "@Id_Object", file, "@Filename", "a.pdf", "@Bytes", 1234m, "@Extension", "pdf", "@Extension_Label", "PDF");
                objects.SaveText(new Text { IdObject = title, TextPlain = "plain", TextCodified = "<p>plain</p>", Code = "html" });
                // An object saved again keeps its id and takes the new fields.
                saved[0].IdObject.Title = "title2";
                Assert.Equal(title, objects.Save(saved[0]).Id);
                reaper.CommitTransaction();

                Assert.Equal(new[] { title, link, file }, dao.LoadObjectsInDocument(doc).Select(o => o.IdObject.Id));
                // Filtering by relations 10 and 30 skips the link object; an empty filter list
                // (below) returns all three.
                List<DocumentoObject> some = dao.LoadObjectsInDocument(doc, new List<DocumentoObject> { new DocumentoObject { IdRelazione = 10 }, new DocumentoObject { IdRelazione = 30 } });
                Assert.Equal(new[] { title, file }, some.Select(o => o.IdObject.Id));
                Assert.Equal("title2", some[0].IdObject.Title);
                Assert.Equal("3", some[1].Importanza);
                Assert.Equal(3, dao.LoadObjectsInDocument(doc, new List<DocumentoObject>()).Count);

                // With 0, the only object found is the one with a URL; with relation 10, none is
                // found, because the title object has no URL.
                DocumentoObject url = dao.LoadObjectsInDocumentWithLinks(doc, 0).Single();
                Assert.Equal("http://x.example/a", ((ObjectUrl)url.IdObject).Link.Address);
                Assert.Empty(dao.LoadObjectsInDocumentWithLinks(doc, 10));
                // The file object is found by its relation, 30, and cast to ObjectFileLink to read
                // its file record.
                FileLink f = ((ObjectFileLink)dao.LoadObjectsInDocumentWithFileLink(doc, 30).Single().IdObject).File;
                Assert.Equal(1234m, f.Bytes);
                Assert.Equal("PDF", f.ExtensionLabel);

                Object loadedObj = objects.Load(title);
                Assert.Equal("abs title", loadedObj.Abstract);
                Assert.Equal(2m, loadedObj.Type);
                // DateCreated was never set in the test, yet it loads with a value.
                Assert.NotEqual(DateTime.MinValue, loadedObj.DateCreated);
                // An unknown id loads as null, but an object with no text (below) still yields a
                // Text whose TextPlain is null.
                Assert.Null(objects.Load(-1));
                Text t = objects.LoadText(new Text { IdObject = title });
                Assert.Equal("<p>plain</p>", t.TextCodified);
                Assert.Equal("html", t.Code);
                Assert.Null(objects.LoadText(new Text { IdObject = link }).TextPlain);
            });
        }

        [Fact]
        public void DocumentsPressAndCoSaveLoadAndSearch()
        {
            // The unique prefix and type make the List filters below match only these two
            // documents.
            string p = TestDb.Unique("dp");
            decimal type = CategoriesZonesDb.UniqueId();
            WithDocuments((reaper, docs) =>
            {
                var pac = new PressAndCoDaoSp(reaper);
                reaper.BeginTransaction();
                Documento d1 = NewDocument(type);
                // Document id 0 because d1 has no id yet; SaveOrUpdate assigns one, and the later
                // checks read its object back.
                d1.Oggetti = new List<DocumentoObject> { Obj(0, p + " first", 10, "1") };
                docs.Add(pac.SaveOrUpdate(d1));
                // d2 shares state, type and resource with d1 but has another author, an issue date
                // one day later and no page.
                var d2 = new DocumentoText { IdStato = d1.IdStato, IdTipologia = d1.IdTipologia, IdResource = d1.IdResource, Provenienza = new Provenienza { Autore = "Bianchi", DataEmissione = new DateTime(2024, 3, 5) } };
                d2.Oggetti = new List<DocumentoObject> { Obj(0, p + " second", 10, "2") };
                d2.Text = new Text { TextPlain = "body " + p, Code = "txt" };
                // Saves the text as well; the load below shows it attached to d2's first object.
                docs.Add(pac.SaveOrUpdateWithText(d2));
                // Only d2 gets a context. d1 later loads with a context entry whose id is 0.
                new DocumentsDaoSp(reaper).SaveContextsOfDocument(new List<DocumentoContesto> { new DocumentoContesto { IdDocumento = d2.Id, IdContesto = 77, Pubblicato = true } }, d2);
                // Zone 501 goes to d1 and zone 502 to d2; category 601 goes to d2 only.
                pac.SaveZonesOfDocument(new List<DocumentoZona> { new DocumentoZona { IdDocumento = d1.Id, IdZona = 501 }, new DocumentoZona { IdDocumento = d2.Id, IdZona = 502 } });
                pac.SaveCategoriesOfDocument(new List<DocumentoCategoria> { new DocumentoCategoria { IdDocumento = d2.Id, IdCategoria = 601 } });
                reaper.CommitTransaction();
                Assert.NotEqual(0m, d2.Oggetti[0].IdObject.Id);

                // The second argument picks the relation to load. With 99, an object entry still
                // comes back, but with a null title.
                Documento l1 = pac.Load(d1.Id, 10);
                Assert.Equal(p + " first", l1.Oggetti[0].IdObject.Title);
                Assert.Equal("1", l1.Oggetti[0].Importanza);
                Assert.Equal(12, l1.Provenienza.Pagina);
                Assert.Equal(0m, l1.Contesti[0].IdContesto);
                Assert.Null(pac.Load(d1.Id, 99).Oggetti[0].IdObject.Title);
                DocumentoText l2 = pac.LoadWithText(d2.Id, 10);
                Assert.Equal("body " + p, l2.Text.TextPlain);
                Assert.Equal(d2.Oggetti[0].IdObject.Id, l2.Text.IdObject);
                Assert.Equal(77m, l2.Contesti[0].IdContesto);
                Assert.Null(pac.Load(-1, 10));

                // List by title part and type; then by issue day.
                Documento filter = NewDocument(type);
                filter.Provenienza = new Provenienza();
                filter.Oggetti = new List<DocumentoObject> { Obj(0, p, 10, null) };
                // Both documents match the title prefix and type. d2, issued a day later, comes
                // first.
                Assert.Equal(new[] { d2.Id, d1.Id }, pac.List(filter).Select(d => d.Id));
                // Setting the issue day to 4 March matches d1, whose issue time is 10:30 that day.
                filter.Provenienza.DataEmissione = new DateTime(2024, 3, 4);
                Assert.Equal(new[] { d1.Id }, pac.List(filter).Select(d => d.Id));
                Assert.Equal("Rossi", pac.List(filter)[0].Provenienza.Autore);

                // Full search: the resource lists filter, the user lists only flag.
                filter.Provenienza = new Provenienza();
                var zones = new List<ZonaGeografica> { new ZonaGeografica { Id = 501 }, new ZonaGeografica { Id = 502 } };
                var cats = new List<Categoria> { new Categoria { Id = 601 } };
                // Zone 502 picks out d2. The empty category list does not exclude it.
                Assert.Equal(new[] { d2.Id }, pac.List(filter, new List<DocumentoZona> { new DocumentoZona { IdZona = 502 } }, new List<DocumentoCategoria>()).Select(d => d.Id));
                // ZoneCheck marks d1, the document in zone 501, which is passed first.
                // CategoryCheck marks d2, the document in category 601.
                List<Documento> found = pac.List(filter, zones.Take(1).ToList(), cats, zones, null);
                Assert.Equal(new[] { d2.Id, d1.Id }, found.Select(d => d.Id));
                Assert.Equal(new[] { false, true }, found.Select(d => ((DocumentoUserCheck)d).ZoneCheck));
                Assert.Equal(new[] { true, false }, found.Select(d => ((DocumentoUserCheck)d).CategoryCheck));
                // Issue dates from 1 to 31 March with text "body". Only d2 has text, so only d2 is
                // found.
                var withText = new DocumentoTextDateTo { IdTipologia = filter.IdTipologia, Provenienza = new Provenienza { DataEmissione = new DateTime(2024, 3, 1) }, Oggetti = filter.Oggetti, Text = new Text { TextPlain = "body" }, DataEmissioneTo = new DateTime(2024, 3, 31) };
                Assert.Equal(new[] { d2.Id }, pac.List(withText, null, null, null, null).Select(d => d.Id));

                // Issue dates of the documents of the type in the zones and categories.
                Assert.Equal(new[] { new DateTime(2024, 3, 5), new DateTime(2024, 3, 4, 10, 30, 0) },
                    pac.List(filter, zones, null).Select(s => s.DataEmissione));
                // Adding category 601 leaves only d2's issue date; without it, both dates come
                // back with the later one first.
                Assert.Equal(new[] { new DateTime(2024, 3, 5) }, pac.List(filter, zones, cats).Select(s => s.DataEmissione));
            });
        }
    }
}
