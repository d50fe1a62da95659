/*
 * Integration tests for the payments data-access layer against a live test database, covering
 * save, load, update and delete, filtered and text searches, publication numbering and
 * cancellation, attachments with their files, office, liable-person and beneficiary lookups, and
 * the employee-or-consultant subtype. Each test opens its own connection and draws a random
 * resource id and a unique tag, so its filters and text searches see only its own rows. Writes are
 * wrapped in BeginTransaction and CommitTransaction on the same reaper the DAO was built with.
 * Every test deletes its payments in a finally block and then closes the reaper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Payments;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;

namespace It.Tests
{
    public class PaymentsTests
    {
        /// <summary>A resource id of the test's own, so its lists hold only its payments.</summary>
        private static decimal NewResource()
        {
            // The result lies between 900000000 and 999999998, since the modulo keeps the added
            // part below 99999999. For example, a hash of 123456789 leaves 23456790 and gives
            // 923456790.
            return 900000000m + (decimal)(Math.Abs(Guid.NewGuid().GetHashCode()) % 99999999);
        }

        /// <summary>
        /// Payments from one call share the tag in their name, law, office, liable-person,
        /// assignment and note text, so a text search for the tag finds them all. Each one still
        /// gets its own tax code, so a search by tax code picks out one payment.
        /// </summary>
        private static Pay NewPay(decimal resource, string tag, PayType tipo = PayType.Subsidy)
        {
            return new Pay
            {
                Tipo = tipo,
                IdRisorsa = resource,
                IdAutore = 7,
                BeneficiarioTipo = BeneficiaryType.LegalPerson,
                BeneficiarioPIvaCf = TestDb.Unique("CF"),
                BeneficiarioRagioneNome = "Ditta " + tag,
                Importo = 1234.56m,
                NormaTitolo = "Legge " + tag,
                UfficioProcedimento = "Ufficio " + tag,
                ResponsabileProcedimento = "Rossi " + tag,
                ModalitaAssegnazione = "Bando " + tag,
                Stato = PayStatus.Unpublished,
                Note = "nota " + tag,
            };
        }

        /// <summary>Saves the payments in one transaction.</summary>
        private static void SaveAll(IConnectionReaper reaper, PaymentsDaoSp dao, params Pay[] pays)
        {
            // All the saves share one transaction. The tests rely on Save filling in each
            // payment's Id, and they assert this after the commit.
            reaper.BeginTransaction();
            foreach (Pay p in pays)
                dao.Save(p);
            reaper.CommitTransaction();
        }

        /// <summary>Deletes what the test saved (payments with their attachments and files).</summary>
        private static void DeleteAll(IConnectionReaper reaper, PaymentsDaoSp dao, params Pay[] pays)
        {
            reaper.BeginTransaction();
            // Payments that never got an Id are skipped, so cleanup still works when a test fails
            // before or during its saves. The tests expect a second delete of the same payment to
            // return 0, so deleting a payment the test already removed is harmless.
            foreach (Pay p in pays.Where(x => x.Id.HasValue))
                dao.Delete(p);
            reaper.CommitTransaction();
        }

        [Fact]
        public void PaymentsSaveLoadUpdateDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new PaymentsDaoSp(reaper);
            decimal res = NewResource();
            string tag = TestDb.Unique("p");
            // Both payments share the resource and the tag. Only b gets a Mandato and Privacy, so
            // the load below can tell set fields apart from defaults.
            Pay a = NewPay(res, tag), b = NewPay(res, tag);
            b.Mandato = new DateTime(2024, 3, 1, 10, 30, 0);
            b.Privacy = true;
            try
            {
                SaveAll(reaper, dao, a, b);
                Assert.True(a.Id.HasValue && b.Id.HasValue && a.Id != b.Id);

                // The load is keyed on both Id and IdRisorsa, and the lookup with res + 1 below
                // shows that the resource takes part in the match.
                Pay loaded = dao.Load(new Pay { Id = b.Id, IdRisorsa = res });
                Assert.Equal(b.BeneficiarioPIvaCf, loaded.BeneficiarioPIvaCf);
                Assert.Equal(1234.56m, loaded.Importo);
                Assert.Equal(PayStatus.Unpublished, loaded.Stato);
                Assert.Equal(PayType.Subsidy, loaded.Tipo);
                Assert.Equal(7m, loaded.IdAutore);
                Assert.Equal(b.Mandato, loaded.Mandato);
                // Impegno was never set by NewPay, so it is expected to come back null.
                Assert.Null(loaded.Impegno);
                Assert.True(loaded.Privacy);
                Assert.False(dao.Load(new Pay { Id = a.Id }).Privacy);
                // Inserimento is never set by the test, so a value here must come from the save.
                Assert.NotEqual(default(DateTime), loaded.Inserimento);
                // Outside its resource the payment is not found, and LoadAll stops there.
                Assert.Null(dao.Load(new Pay { Id = b.Id, IdRisorsa = res + 1 }));
                Assert.Null(dao.LoadAll(new Pay { Id = b.Id, IdRisorsa = res + 1 }));

                // Update saves the payment and its attachments, new or changed.
                loaded.Importo = 99m;
                loaded.Note = "changed";
                // The attachment points back at the loaded payment, and the test expects Update to
                // save it and give it an Id along with the payment's own changes.
                loaded.Attachments = new List<PayAttachment>
                {
                    new PayAttachment { Payment = loaded, Tipo = PayAttachmentType.Contract, Stato = PayAttachmentStatus.NotInserted, Descrizione = "c" }
                };
                reaper.BeginTransaction();
                dao.Update(loaded);
                reaper.CommitTransaction();
                Assert.Equal(b.Id, loaded.Id);
                Assert.True(loaded.Attachments[0].Id.HasValue);
                Pay again = dao.LoadAll(new Pay { Id = b.Id });
                Assert.Equal(99m, again.Importo);
                Assert.Equal("changed", again.Note);
                // Update is expected to leave the insertion time unchanged.
                Assert.Equal(loaded.Inserimento, again.Inserimento);
                Assert.Single(again.Attachments);

                reaper.BeginTransaction();
                // The first delete is expected to remove two rows, the payment and its one
                // attachment. The second finds nothing and returns 0.
                int first = dao.Delete(b), second = dao.Delete(b);
                reaper.CommitTransaction();
                Assert.Equal(2, first); // the payment and its attachment
                Assert.Equal(0, second);
                Assert.Null(dao.Load(new Pay { Id = b.Id }));
                Assert.Empty(dao.Attachments(new Pay { Id = b.Id }));
            }
            finally
            {
                // Here b is already gone, so only a is really deleted. A failure earlier in the
                // try block still gets both cleaned up.
                DeleteAll(reaper, dao, a, b);
                reaper.Close();
            }
        }

        [Fact]
        public void PaymentsFindByFiltersStatusesAndText()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new PaymentsDaoSp(reaper);
            decimal res = NewResource();
            string tag = TestDb.Unique("f");
            // a is a Subsidy left Unpublished, b is Other and Published, and c is a Subsidy in
            // ErrataCorrige with amount 10, so each filter below should match exactly one of them.
            Pay a = NewPay(res, tag), b = NewPay(res, tag, PayType.Other), c = NewPay(res, tag);
            b.Stato = PayStatus.Published;
            c.Stato = PayStatus.ErrataCorrige;
            c.Importo = 10m;
            try
            {
                SaveAll(reaper, dao, a, b, c);

                Assert.Equal(3, dao.Find(new Pay { IdRisorsa = res }).Count);
                Assert.Equal(new[] { c.Id }, dao.Find(new Pay { IdRisorsa = res, Importo = 10m }).Select(p => p.Id));
                Assert.Equal(new[] { b.Id }, dao.Find(new Pay { IdRisorsa = res, Stato = PayStatus.Published }).Select(p => p.Id));
                Assert.Equal(new[] { a.Id }, dao.Find(new Pay { IdRisorsa = res, BeneficiarioPIvaCf = a.BeneficiarioPIvaCf }).Select(p => p.Id));
                // No resource is given here, so the match rests on the three tag-bearing text
                // fields and on a's insertion time. The test expects all three payments, which
                // were saved in one transaction, to match.
                Assert.Equal(3, dao.Find(new Pay { NormaTitolo = tag, ResponsabileProcedimento = tag, ModalitaAssegnazione = tag, Inserimento = dao.Load(new Pay { Id = a.Id }).Inserimento }).Count);

                // The second argument is a list of values. The test expects exactly b and c back,
                // the Published and ErrataCorrige payments, as sets compared in sorted order.
                List<Pay> published = dao.Find(new Pay { IdRisorsa = res }, "1, 4");
                Assert.Equal(new[] { b.Id, c.Id }.OrderBy(x => x), published.Select(p => p.Id).OrderBy(x => x));

                // Note carries the search text; states and types are lists, null = all.
                Assert.Equal(3, dao.FindByText(new Pay { IdRisorsa = res, Note = tag }, null, null).Count);
                // With state list "1,2,4" and type list "3", only b is expected to pass both
                // lists.
                Assert.Equal(new[] { b.Id }, dao.FindByText(new Pay { IdRisorsa = res, Note = tag }, "1,2,4", "3").Select(p => p.Id));
                // The search text also matches the tax code, which is unique to a.
                Assert.Equal(new[] { a.Id }, dao.FindByText(new Pay { IdRisorsa = res, Note = a.BeneficiarioPIvaCf }, null, null).Select(p => p.Id));
                // None of the three payments is expected to match state list "3".
                Assert.Empty(dao.FindByText(new Pay { IdRisorsa = res, Note = tag }, "3", null));
            }
            finally
            {
                DeleteAll(reaper, dao, a, b, c);
                reaper.Close();
            }
        }

        [Fact]
        public void PaymentsPublishCancelAndFindByPubblication()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new PaymentsDaoSp(reaper);
            decimal res = NewResource();
            // A fresh unique suffix means no publication numbers exist yet for it, which is why
            // the first number expected below is 1.
            string tag = TestDb.Unique("u"), year = TestDb.Unique("Y");
            Pay a = NewPay(res, tag), b = NewPay(res, tag, PayType.SubsidyOrGrant), c = NewPay(res, tag, PayType.Other);
            try
            {
                SaveAll(reaper, dao, a, b, c);
                // Suffix, state and Mandato are set in memory before publishing. The load below
                // expects them to have been written by Publish.
                foreach (Pay p in new[] { a, b, c })
                {
                    p.PubblicazioneSuffisso = year;
                    p.Stato = PayStatus.Published;
                    p.Mandato = new DateTime(2024, 5, 6);
                }
                reaper.BeginTransaction();
                // The second argument groups the numbering: a and b publish under "1,4" and get 1
                // and 2, while c publishes under "3" and starts again at 1.
                dao.Publish(a, "1,4");
                dao.Publish(b, "1,4");
                dao.Publish(c, "3");
                dao.Publish(a, "1,4"); // published again: keeps its number
                reaper.CommitTransaction();
                // Types 1 and 4 share a numbering, type 3 has its own.
                Assert.Equal(1, a.PubblicazionePrefisso);
                Assert.Equal(2, b.PubblicazionePrefisso);
                Assert.Equal(1, c.PubblicazionePrefisso);
                Pay loaded = dao.Load(new Pay { Id = b.Id });
                // The stored publication reads as prefix, " / " and suffix, so b's reads "2 / "
                // followed by the suffix.
                Assert.Equal("2 / " + year, loaded.Pubblicazione);
                Assert.Equal(PayStatus.Published, loaded.Stato);
                Assert.Equal(new DateTime(2024, 5, 6), loaded.Mandato);

                // No prefix goes out as "": every number of the suffix.
                Assert.Equal(3, dao.FindByPubblication(new Pay { IdRisorsa = res, PubblicazioneSuffisso = year }, "1", null).Count);
                // The type list "1,4" leaves out c, which is of type Other, leaving a and b.
                Assert.Equal(2, dao.FindByPubblication(new Pay { IdRisorsa = res, PubblicazioneSuffisso = year }, "1", "1,4").Count);
                // Prefix 1 is expected to match both a and c, because their numbers come from
                // separate numberings.
                Assert.Equal(new[] { a.Id, c.Id }.OrderBy(x => x),
                    dao.FindByPubblication(new Pay { IdRisorsa = res, PubblicazionePrefisso = 1, PubblicazioneSuffisso = year }, "1", null).Select(p => p.Id).OrderBy(x => x));
                Assert.Equal(new[] { b.Id },
                    dao.FindPunctualByPubblication(new Pay { IdRisorsa = res, PubblicazionePrefisso = 2, PubblicazioneSuffisso = year }, "1", "1,4").Select(p => p.Id));
                // No payment was given number 3, so the exact search is expected to come back
                // empty.
                Assert.Empty(dao.FindPunctualByPubblication(new Pay { IdRisorsa = res, PubblicazionePrefisso = 3, PubblicazioneSuffisso = year }, "1", null));

                // State and cancel note are set in memory before Cancel, which the test expects to
                // store both while keeping the publication number.
                a.Stato = PayStatus.Canceled;
                a.NoteAnnullamento = "errore";
                reaper.BeginTransaction();
                dao.Cancel(a);
                reaper.CommitTransaction();
                loaded = dao.Load(new Pay { Id = a.Id });
                Assert.Equal(PayStatus.Canceled, loaded.Stato);
                Assert.Equal("errore", loaded.NoteAnnullamento);
                Assert.Equal(1, loaded.PubblicazionePrefisso);
                // The canceled a is no longer expected to match an exact search under its old
                // number.
                Assert.Empty(dao.FindPunctualByPubblication(new Pay { IdRisorsa = res, PubblicazionePrefisso = 1, PubblicazioneSuffisso = year }, "1", "1"));
            }
            finally
            {
                DeleteAll(reaper, dao, a, b, c);
                reaper.Close();
            }
        }

        [Fact]
        public void PaymentsAttachmentsAndFiles()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new PaymentsDaoSp(reaper);
            decimal res = NewResource();
            Pay pay = NewPay(res, TestDb.Unique("a"));
            try
            {
                SaveAll(reaper, dao, pay);
                // Only the contract is in the Inserted state. This difference drives which
                // attachment gets its files read below.
                var contract = new PayAttachment { Payment = pay, Tipo = PayAttachmentType.Contract, Stato = PayAttachmentStatus.Inserted, Descrizione = "contratto" };
                var project = new PayAttachment { Payment = pay, Tipo = PayAttachmentType.Project, Stato = PayAttachmentStatus.NotInserted, Descrizione = "progetto" };
                reaper.BeginTransaction();
                dao.Save(contract);
                dao.Save(project);
                // Save returns the file object, and f1's Id is used later for the resource check
                // and the delete.
                var f1 = dao.Save(new PayAttachmentFile { IdAtt = contract, IdRepository = "repo-1" });
                var f2 = dao.Save(new PayAttachmentFile { IdAtt = contract, IdRepository = "repo-2" });
                dao.Save(new PayAttachmentFile { IdAtt = project, IdRepository = "repo-3" });
                reaper.CommitTransaction();

                List<PayAttachment> all = dao.Attachments(pay);
                // The attachments are expected in the order they were saved, contract first.
                Assert.Equal(new[] { contract.Id, project.Id }, all.Select(x => x.Id));
                // Assert.Same expects each returned attachment's Payment to be the very Pay
                // instance passed in, not a new copy.
                Assert.Same(pay, all[1].Payment);
                Assert.Equal(PayAttachmentType.Project, all[1].Tipo);
                Assert.Equal(new[] { contract.Id }, dao.Attachments(new PayAttachment { Payment = pay, Tipo = PayAttachmentType.Contract }).Select(x => x.Id));

                // Files are read only for attachments in the Inserted state.
                Assert.Equal(new[] { "repo-1", "repo-2" }, dao.AttachmentFile(contract).Select(f => f.IdRepository));
                // Reading the files also fills contract.Files, and each file's IdAtt is expected
                // to carry the contract's Id.
                Assert.Equal(contract.Id, contract.Files[0].IdAtt.Id);
                Assert.Null(dao.AttachmentFile(project));
                Pay full = dao.LoadAll(new Pay { Id = pay.Id, IdRisorsa = res });
                Assert.Equal(2, full.Attachments[0].Files.Count);
                // The project attachment is NotInserted, so its Files is expected to stay null
                // instead of becoming an empty list.
                Assert.Null(full.Attachments[1].Files);

                PayAttachment one = dao.LoadAll(new PayAttachment { Id = contract.Id, Payment = pay });
                Assert.Equal("contratto", one.Descrizione);
                Assert.Equal(2, one.Files.Count);
                // The union has the same count as one list only if the files from both loads
                // compare equal under the file type's equality.
                Assert.Equal(2, one.Files.Union(full.Attachments[0].Files).Count());
                // The saved payment is Unpublished. The test expects no attachment when the
                // payment passed in carries the Published state.
                Assert.Null(dao.Load(new PayAttachment { Id = contract.Id, Payment = new Pay { Id = pay.Id, Stato = PayStatus.Published } }));

                Assert.True(dao.IsDocumentInResource(f1.Id.Value, res));
                Assert.False(dao.IsDocumentInResource(f1.Id.Value, res + 1));

                reaper.BeginTransaction();
                int deleted = dao.DeleteAttachmentFile(f1);
                // f2 really belongs to the contract, so a delete that names the project attachment
                // is expected to remove nothing.
                int wrongAttachment = dao.DeleteAttachmentFile(new PayAttachmentFile { Id = f2.Id, IdAtt = project });
                reaper.CommitTransaction();
                Assert.Equal(1, deleted);
                Assert.Equal(0, wrongAttachment);
                Assert.Equal(new[] { f2.Id }, dao.AttachmentFile(contract).Select(f => f.Id));
                // Once its file row is gone, f1's document is no longer expected to count as part
                // of the resource.
                Assert.False(dao.IsDocumentInResource(f1.Id.Value, res));
            }
            finally
            {
                DeleteAll(reaper, dao, pay);
                reaper.Close();
            }
        }

        [Fact]
        public void PaymentsOfficesLiableAndBeneficiaries()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new PaymentsDaoSp(reaper);
            string tag = TestDb.Unique("o");
            decimal res = NewResource();
            Pay a = NewPay(res, tag), b = NewPay(res, tag, PayType.Other), c = NewPay(res, tag);
            // b differs in office, liable person and beneficiary type, and c reuses a's tax code
            // under a new name, so every lookup below has something to tell apart.
            b.UfficioProcedimento = "Altro " + tag;
            b.ResponsabileProcedimento = "Bianchi " + tag;
            b.BeneficiarioTipo = BeneficiaryType.RealPerson;
            c.BeneficiarioPIvaCf = a.BeneficiarioPIvaCf; // the same beneficiary twice
            c.BeneficiarioRagioneNome = "Ditta nuova " + tag;
            try
            {
                SaveAll(reaper, dao, a, b, c);

                // The offices are expected once each and in alphabetical order, so "Altro" comes
                // before "Ufficio".
                Assert.Equal(new[] { "Altro " + tag, "Ufficio " + tag }, dao.FindOffices(new Pay { Note = tag }));
                // A partial office text narrows the result to the offices that match it.
                Assert.Equal(new[] { "Ufficio " + tag }, dao.FindOffices(new Pay { UfficioProcedimento = "Uff", Note = tag }));

                // An empty office string is expected to apply no office filter, and the liable
                // persons come back sorted.
                Assert.Equal(new[] { "Bianchi " + tag, "Rossi " + tag }, dao.FindLiable(new Pay { Note = tag, UfficioProcedimento = "" }));
                // With a full office name, only the person for that office is expected.
                Assert.Equal(new[] { "Rossi " + tag }, dao.FindLiable(new Pay { Note = tag, UfficioProcedimento = "Ufficio " + tag }));
                Assert.Equal(new[] { "Bianchi " + tag }, dao.FindLiable(new Pay { Note = tag, ResponsabileProcedimento = "Bia" }));

                // Each tax code once, with its latest name.
                Dictionary<string, string> found = dao.FindBeneficiary(new Pay { Note = tag });
                Assert.Equal(2, found.Count);
                Assert.Equal("Ditta nuova " + tag, found[a.BeneficiarioPIvaCf]);
                Assert.Equal(new[] { b.BeneficiarioPIvaCf }, dao.FindBeneficiary(new Pay { Note = tag, BeneficiarioTipo = BeneficiaryType.RealPerson }).Keys);
                // A tax code alone, with no text, is expected to find a's beneficiary.
                Assert.Equal(new[] { a.BeneficiarioPIvaCf }, dao.FindBeneficiary(new Pay { BeneficiarioPIvaCf = a.BeneficiarioPIvaCf }).Keys);

                // The payment-type list narrows the beneficiaries.
                Assert.Equal(new[] { b.BeneficiarioPIvaCf }, dao.FindBeneficiary(new Pay { Note = tag }, "3").Keys);
                Assert.Equal(new[] { a.BeneficiarioPIvaCf }, dao.FindBeneficiary(new Pay { Note = tag }, "1,4").Keys);
                Assert.Equal(2, dao.FindBeneficiary(new Pay { Note = tag }, null).Count);
            }
            finally
            {
                DeleteAll(reaper, dao, a, b, c);
                reaper.Close();
            }
        }

        [Fact]
        public void PaymentsToEmployeesOrConsultants()
        {
            IConnectionReaper reaper = TestDb.Open();
            var dao = new PaymentsDaoSp(reaper);
            decimal res = NewResource();
            // Only the base fields needed here are set, plus the subtype's own fields, including
            // an end date that is cleared later.
            var pay = new PayToEmployeeOrConsultant
            {
                Tipo = PayType.TasksToEmployeesOrConsultants, IdRisorsa = res, Importo = 500m,
                BeneficiarioPIvaCf = TestDb.Unique("CF"), Stato = PayStatus.Unpublished,
                CausaIncarico = "consulenza", ComponenteVariabile = 12.5m,
                Inizio = new DateTime(2024, 1, 1), Fine = new DateTime(2024, 12, 31),
            };
            try
            {
                reaper.BeginTransaction();
                // The base payment is saved first through the Pay overload to get its Id. The
                // subtype overload then saves the extra fields, and the test expects it to fill
                // IdPayToEmployeeOrConsultant.
                dao.Save((Pay)pay);
                dao.Save(pay);
                reaper.CommitTransaction();
                Assert.True(pay.IdPayToEmployeeOrConsultant.HasValue);
                var loaded = dao.Load(new PayToEmployeeOrConsultant { Id = pay.Id, IdRisorsa = res });
                Assert.Equal(pay.IdPayToEmployeeOrConsultant, loaded.IdPayToEmployeeOrConsultant);
                Assert.Equal("consulenza", loaded.CausaIncarico);
                Assert.Equal(12.5m, loaded.ComponenteVariabile);
                Assert.Equal(new DateTime(2024, 12, 31), loaded.Fine);
                Assert.Equal(500m, loaded.Importo);
                // The subtype load is expected to honour the resource just as the base load does.
                Assert.Null(dao.Load(new PayToEmployeeOrConsultant { Id = pay.Id, IdRisorsa = res + 1 }));

                reaper.BeginTransaction();
                // The attachment is Inserted but has no files, so below its Files is expected to
                // be empty, not null.
                dao.Save(new PayAttachment { Payment = pay, Tipo = PayAttachmentType.NominationOrJob, Stato = PayAttachmentStatus.Inserted });
                loaded.CausaIncarico = "incarico";
                loaded.Fine = null;
                // The loaded object already has a subtype id. The test expects this save to update
                // that row, keeping the id and storing a null end date.
                dao.Save(loaded);
                reaper.CommitTransaction();
                var full = dao.LoadAll(new PayToEmployeeOrConsultant { Id = pay.Id });
                Assert.Equal(loaded.IdPayToEmployeeOrConsultant, full.IdPayToEmployeeOrConsultant);
                Assert.Equal("incarico", full.CausaIncarico);
                Assert.Null(full.Fine);
                Assert.Empty(Assert.Single(full.Attachments).Files);

                reaper.BeginTransaction();
                // Deleting through the subtype overload is expected to remove one row, the subtype
                // record only. The base payment stays, so the load below returns a payment with
                // the subtype fields null.
                int deleted = dao.Delete(pay);
                reaper.CommitTransaction();
                Assert.Equal(1, deleted);
                loaded = dao.Load(new PayToEmployeeOrConsultant { Id = pay.Id });
                Assert.Null(loaded.IdPayToEmployeeOrConsultant);
                Assert.Null(loaded.CausaIncarico);
            }
            finally
            {
                // pay is passed as a Pay, so DeleteAll calls the base Delete and removes the
                // payment that the subtype delete left behind.
                DeleteAll(reaper, dao, pay);
                reaper.Close();
            }
        }
    }
}
