/*
 * Tests the transparency data-access classes against a live database: records that belong to a
 * resource, attachment groups with their attachments and files, and requirements, whether global
 * or tied to a resource, together with their history. SaveRecord and DeleteRecord are shared with
 * the staff tests, and UniqueId supplies resource and father Ids so runs do not meet. Every write
 * runs in its own committed transaction, and finally only closes the connection. Each test
 * therefore deletes its rows at its end, children before parents: files and attachments, then
 * members, then records.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm.Staff;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.View.Attachments;
using Xunit;
using Record = It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Record;
using TrnFile = It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments.File;

namespace It.Tests
{
    public class TransparencyTests
    {
        /// <summary>An id of the test's own (resources, authors, fathers), so tests do not meet.</summary>
        internal static decimal UniqueId()
        {
            // A value from 900000000 up to 900000000 + 4294967295, taken from the first four bytes
            // of a new Guid. For example, bytes that read as 5 give 900000005. Decimal holds the
            // whole range without overflow.
            return 900000000m + BitConverter.ToUInt32(Guid.NewGuid().ToByteArray(), 0);
        }

        internal static Record SaveRecord(IConnectionReaper reaper, decimal resource, RcdType type, RcdStatus status)
        {
            // Notes are unique per call so a loaded record can be checked against this exact one.
            Record record = new Record { Type = type, Status = status, Notes = TestDb.Unique("notes") };
            // Author and Resource already exist on a new Record, which these assignments rely on;
            // the author Id is the same 7 for every record.
            record.Author.Id = 7;
            record.Resource.Id = resource;
            reaper.BeginTransaction();
            // Save fills in record.Id, which the tests use to load and delete the record.
            new AdmTrnRecordDaoSp(reaper).Save(record);
            reaper.CommitTransaction();
            return record;
        }

        internal static void DeleteRecord(IConnectionReaper reaper, Record record)
        {
            reaper.BeginTransaction();
            new AdmTrnRecordDaoSp(reaper).Delete(record);
            reaper.CommitTransaction();
        }

        [Fact]
        public void TransparencyRecordSaveLoadPublishCancelDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmTrnRecordDaoSp(reaper);
                decimal resource = UniqueId();
                Record record = SaveRecord(reaper, resource, RcdType.Manager, RcdStatus.Unpublished);
                Assert.True(record.Id > 0);

                // Load matches on the record Id and on its resource.
                Record loaded = dao.Load(new Record { Id = record.Id, Resource = new Resource { Id = resource } });
                Assert.Equal(7m, loaded.Author.Id);
                Assert.Equal(resource, loaded.Resource.Id);
                Assert.Equal(RcdType.Manager, loaded.Type);
                Assert.Equal(RcdStatus.Unpublished, loaded.Status);
                Assert.Equal(record.Notes, loaded.Notes);
                // Created is set when the record is saved, not by the test.
                Assert.NotNull(loaded.Created);
                // The record of another resource is not given.
                Assert.Null(dao.Load(new Record { Id = record.Id, Resource = new Resource { Id = resource + 1 } }));

                reaper.BeginTransaction();
                record.Notes = "changed";
                // Saving a record with an Id updates it and returns the same Id.
                Assert.Equal(record.Id, dao.Save(record).Id);
                record.Status = RcdStatus.Published;
                // Publish stores the status set on the record just before this call.
                dao.Publish(record);
                reaper.CommitTransaction();
                loaded = dao.Load(record);
                Assert.Equal("changed", loaded.Notes);
                Assert.Equal(RcdStatus.Published, loaded.Status);

                reaper.BeginTransaction();
                // Cancel is given only the Id, status and reason, and the notes saved earlier stay
                // unchanged.
                dao.Cancel(new Record { Id = record.Id, Status = RcdStatus.Canceled, NotesCancellation = "wrong" });
                reaper.CommitTransaction();
                loaded = dao.Load(record);
                Assert.Equal(RcdStatus.Canceled, loaded.Status);
                Assert.Equal("wrong", loaded.NotesCancellation);
                Assert.Equal("changed", loaded.Notes);

                reaper.BeginTransaction();
                Assert.Equal(1, dao.Delete(record));
                // The second delete finds no row and reports 0.
                Assert.Equal(0, dao.Delete(record));
                reaper.CommitTransaction();
                Assert.Null(dao.Load(record));
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void TransparencyRecordAttachmentGroupsAndDocumentInResource()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmTrnRecordDaoSp(reaper);
                // The integer selects the father type this DAO works with; here it is the record
                // type.
                var att = new AdmTrnAttachmentDaoSp(reaper, (int)FthTypes.Record);
                decimal resource = UniqueId();
                Record record = SaveRecord(reaper, resource, RcdType.Manager, RcdStatus.Unpublished);
                // A second record under resource + 1 holds the staff member, so documents of the
                // two resources can be told apart.
                Record staffRecord = SaveRecord(reaper, resource + 1, RcdType.AssignmentsToEmployees, RcdStatus.Unpublished);

                reaper.BeginTransaction();
                Group cv = att.Save(new Group { Father = record.Id, FatherType = FthTypes.Record, GroupType = AttachmentType.CV, Status = AttachmentStatus.Inserted });
                att.Save(new Group { Father = record.Id, FatherType = FthTypes.Record, GroupType = AttachmentType.Assignments, Status = AttachmentStatus.Inserted });
                Attachment a = att.Save(new Attachment { Group = cv, Description = "cv", Updated = DateTime.Today, Status = AttachmentStatus.Inserted });
                // The casts pick the Save overload for files, which takes an IAttachmentFile, and
                // read its result as a File.
                var file = (TrnFile)att.Save((IAttachmentFile)new TrnFile { Attachment = a, Source = "cv.pdf", Status = AttachmentStatus.Inserted });
                // A staff member's document, through the member's own group.
                Member member = new AdmStfEmployeesDaoSp(reaper).Save(new Member { Record = staffRecord, Name = "Ada", Surname = "Rossi", Type = MmbTypes.Internal });
                // The member's group has the member as father, with the staff father type.
                Group staffGroup = att.Save(new Group { Father = member.Id, FatherType = FthTypes.Staff, GroupType = AttachmentType.CV, Status = AttachmentStatus.Inserted });
                Attachment sa = att.Save(new Attachment { Group = staffGroup, Description = "cv", Updated = DateTime.Today, Status = AttachmentStatus.Inserted });
                var staffFile = (TrnFile)att.Save((IAttachmentFile)new TrnFile { Attachment = sa, Source = "cv2.pdf", Status = AttachmentStatus.Inserted });
                reaper.CommitTransaction();

                // Groups of the record come back in save order, and each carries the record's Id
                // as Father.
                var groups = dao.AttachmentGroups(record);
                Assert.Equal(new[] { AttachmentType.CV, AttachmentType.Assignments }, groups.Select(g => g.GroupType).ToArray());
                Assert.All(groups, g => Assert.Equal(record.Id, g.Father));
                // A group given as a filter narrows the list by group type.
                var cvGroups = dao.AttachmentGroups(new Group { Father = record.Id, GroupType = AttachmentType.CV });
                Assert.Equal(cv.Id, Assert.Single(cvGroups).Id);

                // A document belongs to the resource of the record above it: the record's file to
                // resource, and the member's file to resource + 1 through the member's record.
                Assert.True(dao.IsDocumentInResource(file.Id.Value, resource));
                Assert.False(dao.IsDocumentInResource(file.Id.Value, resource + 1));
                Assert.True(dao.IsDocumentInResource(staffFile.Id.Value, resource + 1));
                Assert.False(dao.IsDocumentInResource(staffFile.Id.Value, resource));

                reaper.BeginTransaction();
                // Attachments go first, then the member, then the records.
                att.DeleteAttachment(a);
                att.DeleteAttachment(sa);
                new AdmStfEmployeesDaoSp(reaper).Delete(member);
                reaper.CommitTransaction();
                DeleteRecord(reaper, record);
                DeleteRecord(reaper, staffRecord);
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void TransparencyAttachmentGroupsAttachmentsAndFiles()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                // Two DAOs for the same father Id but different father types; each sees only the
                // groups of its own type.
                var dao = new AdmTrnAttachmentDaoSp(reaper, (int)FthTypes.Staff);
                var recordDao = new AdmTrnAttachmentDaoSp(reaper, (int)FthTypes.Record);
                decimal father = UniqueId();

                reaper.BeginTransaction();
                // A group left NotSet takes the DAO's father type; one set keeps its own.
                var g1 = (Group)dao.Save((IAttachmentGroup)new Group { Father = father, GroupType = AttachmentType.CV, Status = AttachmentStatus.Inserted });
                var g2 = (Group)dao.Save((IAttachmentGroup)new Group { Father = father, FatherType = FthTypes.Record, GroupType = AttachmentType.CV, Status = AttachmentStatus.Inserted });
                var a1 = (Attachment)dao.Save((IAttachment)new Attachment { Group = g1, Description = "first", Status = AttachmentStatus.Inserted });
                var a2 = (Attachment)dao.Save((IAttachment)new Attachment { Group = g1, Description = "second", Status = AttachmentStatus.Published });
                // Both files hang on a1; a2 gets none.
                var f1 = dao.Save((IAttachmentFile)new TrnFile { Attachment = a1, Source = "a.pdf", Status = AttachmentStatus.Inserted });
                var f2 = dao.Save((IAttachmentFile)new TrnFile { Attachment = a1, Source = "b.pdf", Status = AttachmentStatus.Published });
                reaper.CommitTransaction();
                Assert.Equal(FthTypes.Staff, g1.FatherType);
                Assert.Equal(FthTypes.Record, g2.FatherType);
                // Updated was not set on a1 but is filled by Save.
                Assert.NotNull(a1.Updated);

                // The staff DAO finds only g1, and the record DAO only g2, although both groups
                // share the father.
                Assert.Equal(g1.Id, Assert.Single(dao.AttachmentGroups(new Group { Father = father })).Id);
                Assert.Equal(g2.Id, Assert.Single(recordDao.AttachmentGroups(new Group { Father = father })).Id);

                var loadedGroup = (Group)dao.Load((IAttachmentGroup)new Group { Id = g1.Id, Father = father });
                Assert.Equal(AttachmentType.CV, loadedGroup.GroupType);
                Assert.Equal(FthTypes.Staff, loadedGroup.FatherType);
                // A group loaded under another father gives null.
                Assert.Null(dao.Load((IAttachmentGroup)new Group { Id = g1.Id, Father = father + 1 }));

                Assert.Equal(new[] { "first", "second" }, dao.Attachments(g1).Select(x => x.Description).ToArray());
                var loadedAtt = dao.Load((IAttachment)new Attachment { Id = a2.Id });
                Assert.Equal(AttachmentStatus.Published, loadedAtt.Status);
                // A loaded attachment carries its group's Id in IdGroup.
                Assert.Equal(g1.Id, loadedAtt.IdGroup);
                Assert.Equal(new[] { "a.pdf", "b.pdf" }, dao.AttachmentFiles(a1).Select(x => x.Source).ToArray());

                // LoadAll nests the group's attachments and each attachment's files.
                IAttachmentGroup all = dao.LoadAll((IAttachmentGroup)new Group { Id = g1.Id, Father = father });
                Assert.Equal(2, all.Attachments.Count);
                Assert.Equal(2, all.Attachments.Single(x => x.Id == a1.Id).Files.Count);
                Assert.Equal(2, dao.LoadAll((IAttachment)new Attachment { Id = a1.Id }).Files.Count);
                Assert.Null(dao.LoadAll((IAttachmentGroup)new Group { Id = g1.Id, Father = father + 1 }));
                // An attachment looked up under a group it does not belong to gives null.
                Assert.Null(dao.LoadAll((IAttachment)new Attachment { Id = a1.Id, Group = new Group { Id = g2.Id } }));

                // One file through its group: what was read, not the argument.
                var probe = new TrnFile { Id = f2.Id, Status = AttachmentStatus.Published };
                var loadedFile = dao.Load(g1, probe);
                Assert.NotSame(probe, loadedFile);
                Assert.Equal("b.pdf", loadedFile.Source);
                // The loaded file and f2 count as one set element, so they are equal though not
                // the same object.
                Assert.Single(new HashSet<IAttachmentFile> { loadedFile, f2 });
                Assert.Equal(a1.Id, loadedFile.IdAttachment);
                // The Status on the probe filters the read: the file is Published, so asking for
                // Inserted gives null.
                Assert.Null(dao.Load(g1, new TrnFile { Id = f2.Id, Status = AttachmentStatus.Inserted }));
                // A file read through a group that does not hold it gives null.
                Assert.Null(dao.Load(g2, new TrnFile { Id = f2.Id }));

                reaper.BeginTransaction();
                Assert.Equal(1, dao.DeleteFile(f2));
                Assert.Equal(0, dao.DeleteFile(f2));
                // The rows affected count the attachment and its file left.
                Assert.Equal(2, dao.DeleteAttachment(a1));
                // a2 has no files, so only its own row is counted.
                Assert.Equal(1, dao.DeleteAttachment(a2));
                reaper.CommitTransaction();
                Assert.Empty(dao.AttachmentFiles(a1));
                // The groups and the father are not deleted by this test.
                Assert.Empty(dao.Attachments(g1));
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void TransparencyAttachmentSaveRefusesForeignTypes()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmTrnAttachmentDaoSp(reaper, (int)FthTypes.Record);
                // A DAO for the transparency types rejects group and attachment objects of the
                // measures namespace with InvalidCastException, even though they implement the
                // same interfaces. No transaction is opened for these calls.
                Assert.Throws<InvalidCastException>(() => dao.Save((IAttachmentGroup)new It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.Group()));
                Assert.Throws<InvalidCastException>(() => dao.Save((IAttachment)new It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.Attachment()));
            }
            finally { reaper.Close(); }
        }

        private static Requirement NewRequirement(string ambito)
        {
            // Each requirement gets a unique code. The area is passed in so a test can find its
            // own requirements by area.
            return new Requirement
            {
                Codice = TestDb.Unique("req"), DenominazionePubblica = "pub", DenominazioneGARVANEX = "garv",
                AmbitoGARVANEX = ambito, AmbitoCIVIT = "civit", ContenutoDefault = "content",
            };
        }

        [Fact]
        public void TransparencyRequirementSaveGetFindHistoryDisableDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmTrnRequirementDaoSp(reaper);
                string ambito = TestDb.Unique("area");
                Requirement r1 = NewRequirement(ambito), r2 = NewRequirement(ambito);
                reaper.BeginTransaction();
                // Save fills in the Id; saving r1 again after setting Guida updates it.
                dao.Save(r1);
                dao.Save(r2);
                r1.Guida = "guide";
                dao.Save(r1);
                reaper.CommitTransaction();
                Assert.NotNull(r1.Id);

                Requirement got = dao.GetByCode(new Requirement { Codice = r1.Codice });
                Assert.Equal(r1.Id, got.Id);
                Assert.Equal("guide", got.Guida);
                // Disabilitato comes back false without the test setting it.
                Assert.Equal(false, got.Disabilitato);
                Assert.Equal(ambito, got.AmbitoGARVANEX);
                Assert.Null(dao.GetByCode(new Requirement { Codice = TestDb.Unique("none") }));
                Assert.Contains(ambito, dao.ListAmbitoGARVANEX());

                var history = dao.FindInHistory(new RequirementHistory { Codice = r1.Codice });
                // Each of r1's two saves left a history entry, oldest first: one without a guide,
                // then one with it.
                Assert.Equal(new string[] { null, "guide" }, history.Select(h => h.Guida).ToArray());
                Assert.All(history, h => Assert.NotEqual(DateTime.MinValue, h.Inserimento));

                reaper.BeginTransaction();
                // Disabling is addressed by code alone.
                dao.DisableEnable(new Requirement { Codice = r2.Codice, Disabilitato = true });
                reaper.CommitTransaction();
                // Find by area returns both requirements, sorted by code, whether enabled or
                // disabled.
                Assert.Equal(new[] { r1.Codice, r2.Codice }.OrderBy(c => c), dao.Find(new Requirement { AmbitoGARVANEX = ambito }).Select(x => x.Codice));
                // A Disabilitato filter of true keeps only r2.
                Assert.Equal(r2.Codice, Assert.Single(dao.Find(new Requirement { AmbitoGARVANEX = ambito, Disabilitato = true })).Codice);
                Assert.Equal(r1.Codice, Assert.Single(dao.Find(new Requirement { Codice = r1.Codice, Disabilitato = false })).Codice);

                // A second requirement with a code in use is refused.
                reaper.BeginTransaction();
                Assert.Throws<SqlException>(() => dao.Save(new Requirement { Codice = r1.Codice }));
                // The transaction in which the save failed is rolled back before the deletes
                // start.
                reaper.RollBackTransaction();

                reaper.BeginTransaction();
                // r1 gives 3: its own row plus the two history entries read above. r2 gives 2, and
                // a repeat gives 0.
                Assert.Equal(3, dao.DeleteByCode(r1));
                Assert.Equal(2, dao.DeleteByCode(r2));
                Assert.Equal(0, dao.DeleteByCode(r2));
                reaper.CommitTransaction();
                Assert.Null(dao.GetByCode(r1));
                // Deleting by code also removed r1's history.
                Assert.Empty(dao.FindInHistory(new RequirementHistory { Codice = r1.Codice }));
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void TransparencyRequirementOfResourceSaveGetFindHistoryNotUsed()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmTrnRequirementDaoSp(reaper);
                // A resource Id unique to this run, never saved as a resource; the links are
                // stored against the Id alone.
                var resource = new Resource { Id = UniqueId() };
                Requirement used = NewRequirement(TestDb.Unique("area")), free = NewRequirement(used.AmbitoGARVANEX);
                reaper.BeginTransaction();
                dao.Save(used);
                dao.Save(free);
                var link = dao.Save(new ResourceRequirementHistory { Resource = resource, Requirement = used, BackendMode = "b1", FrontendMode = "f1", Note = "first" });
                // Without the id, the link of the same resource and code is the one saved.
                var again = dao.Save(new ResourceRequirementHistory { Resource = resource, Requirement = used, BackendMode = "b2", FrontendMode = "f2", Note = "second" });
                reaper.CommitTransaction();
                // Both saves return the same link Id.
                Assert.Equal(link.Id, again.Id);

                var got = dao.GetByCode(new ResourceRequirement { Resource = resource, Requirement = new Requirement { Codice = used.Codice } });
                Assert.Equal(link.Id, got.Id);
                // The link holds the values from the second save.
                Assert.Equal("b2", got.BackendMode);
                Assert.Equal(resource.Id, got.Resource.Id);
                // A requirement not linked to the resource gives null.
                Assert.Null(dao.GetByCode(new ResourceRequirement { Resource = resource, Requirement = new Requirement { Codice = free.Codice } }));

                // Finding by the resource alone returns the one link, with the linked
                // requirement's fields filled in.
                var found = Assert.Single(dao.Find(new ResourceRequirement { Resource = resource, Requirement = new Requirement() }));
                Assert.Equal(used.Id, found.Requirement.Id);
                Assert.Equal("garv", found.Requirement.DenominazioneGARVANEX);
                Assert.Equal("f2", found.FrontendMode);

                var history = dao.FindInHistory(new ResourceRequirementHistory { Resource = resource, Requirement = new Requirement { Codice = used.Codice } });
                // Each save of the link added a history entry, and they come back oldest first.
                Assert.Equal(new[] { "first", "second" }, history.Select(h => h.Note).ToArray());
                Assert.Equal(used.Id, history[0].Requirement.Id);

                // Codes with no link to the resource include free but not used.
                var notUsed = dao.ListCodiceNotUsed(resource);
                Assert.Contains(free.Codice, notUsed);
                Assert.DoesNotContain(used.Codice, notUsed);

                reaper.BeginTransaction();
                // Requirements are deleted by code; the counts are not checked here.
                dao.DeleteByCode(used);
                dao.DeleteByCode(free);
                reaper.CommitTransaction();
            }
            finally { reaper.Close(); }
        }
    }
}
