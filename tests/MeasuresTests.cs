/*
 * Exercises the administrative-measure DAOs against a real test database. Each test opens a
 * connection through WithDb and makes its rows under a fresh random resource id, so it is unlikely
 * to meet other tests' rows. It writes inside committed transactions via Write, checks what the
 * loads and searches return, and mostly deletes its rows in a finally block. MeasuresTests covers
 * measures, their search filters, publication and cancellation, and the tree of groups,
 * attachments and files that SaveTree builds. MeasuresPreferencesTests covers preferences, group
 * preferences, owners and types. Owners and types are saved before any measure that refers to
 * them, because the measure is given only the ids those saves fill in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.View.Attachments;
using It.Garvanex.Db.Model.View.Elements;
using Xunit;

namespace It.Tests
{
    /// <summary>Administrative measures: AdmMsrDaoSp.</summary>
    public class MeasuresTests
    {
        /// <summary>
        /// Shared by both test classes. Random is not thread-safe and xUnit can run test classes in
        /// parallel, so NewResource locks it before drawing.
        /// </summary>
        static readonly Random Rnd = new Random();

        /// <summary>A resource id of the test's own, so its rows meet no other test's.</summary>
        internal static decimal NewResource()
        {
            // Next has an exclusive upper bound, so ids run from 900000001 to 999999998.
            // Collisions between tests are unlikely but not ruled out.
            lock (Rnd) return 900000000m + Rnd.Next(1, 99999999);
        }

        /// <summary>
        /// Builds an unsaved measure with fixed values that later assertions check, such as
        /// Outgoings 42 and the emission time. Only resource, status and responsible vary per call.
        /// Owner and Type are left unset, so callers that need them assign ids afterwards.
        /// </summary>
        static Measure NewMeasure(decimal resource, MeasureStatus status, string responsible)
        {
            return new Measure
            {
                Author = new User { Id = 7 }, Resource = new Resource { Id = resource },
                Model = MeasureModels.PoliticalUnit, Area = MeasureArea.Authorization, Status = status,
                Reference = "ref", Object = "object", Responsible = responsible, Outgoings = 42,
                Emission = new DateTime(2024, 3, 1, 10, 0, 0)
            };
        }

        /// <summary>
        /// The connection is closed even when an assertion throws. Every Write inside the body uses
        /// this same open connection.
        /// </summary>
        internal static void WithDb(Action<IConnectionReaper> test)
        {
            IConnectionReaper reaper = TestDb.Open();
            try { test(reaper); }
            finally { reaper.Close(); }
        }

        /// <summary>
        /// Commits when the action returns. On any exception it rolls back and rethrows, so a
        /// failed write leaves no partial rows and the original failure still surfaces. Reads in
        /// the tests run outside these transactions.
        /// </summary>
        internal static void Write(IConnectionReaper reaper, Action write)
        {
            reaper.BeginTransaction();
            try { write(); reaper.CommitTransaction(); }
            catch { reaper.RollBackTransaction(); throw; }
        }

        /// <summary>
        /// A filter that narrows only by resource: its Author has no id, and no status, area or
        /// text is set. The find test expects it to return every measure of that resource.
        /// </summary>
        static Measure Filter(decimal resource)
        {
            return new Measure { Author = new User(), Resource = new Resource { Id = resource } };
        }

        [Fact]
        public void MeasureSaveLoadDelete() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            var prefs = new AdmMsrPreferencesDaoSp(reaper);
            decimal resource = NewResource();
            var owner = new MeasureOwner { Resource = new Resource { Id = resource }, Name = "Owner", Type = MeasureModels.PoliticalUnit };
            var type = new MeasureType { Owner = owner, Name = "Decree" };
            Measure m = NewMeasure(resource, MeasureStatus.Unpublished, "Ada");
            // The casts select the element-group overload for the owner and the element overload
            // for the type. The owner is saved first because the type refers to it. Both saves set
            // the Id values read just below.
            Write(reaper, () => { prefs.Save((IElementGroup)owner); prefs.Save((IElement)type); });
            // The measure gets new objects holding only the ids. The name asserts after the load
            // show that the load fills the owner and type names back in from the saved rows.
            m.Owner = new MeasureOwner { Id = owner.Id };
            m.Type = new MeasureType { Id = type.Id };
            Write(reaper, () => dao.Save(m));
            // The first save inserts and assigns an id. Saving the same object again must update
            // that row and keep the id.
            Assert.True(m.Id.HasValue);
            decimal id = m.Id.Value;

            m.Object = "changed";
            Write(reaper, () => dao.Save(m));
            Assert.Equal(id, m.Id);

            // A load is keyed by id and resource together, as the null result for the neighbouring
            // resource below confirms.
            Measure loaded = dao.Load(new Measure { Id = id, Resource = new Resource { Id = resource } });
            Assert.Equal("changed", loaded.Object);
            Assert.Equal(MeasureStatus.Unpublished, loaded.Status);
            Assert.Equal(42m, loaded.Outgoings);
            Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), loaded.Emission);
            Assert.NotNull(loaded.Created);
            Assert.Equal("Owner", loaded.Owner.Name);
            Assert.Equal("Decree", loaded.Type.Name);
            // another resource does not see the measure
            Assert.Null(dao.Load(new Measure { Id = id, Resource = new Resource { Id = resource + 1 } }));

            // Delete returns the number of rows removed: 1 the first time and 0 on a repeat, so
            // deleting twice is not an error.
            int deleted = 0;
            Write(reaper, () => deleted = dao.Delete(m));
            Assert.Equal(1, deleted);
            Assert.Null(dao.Load(new Measure { Id = id, Resource = new Resource { Id = resource } }));
            Write(reaper, () => deleted = dao.Delete(m));
            Assert.Equal(0, deleted);
            // The owner group is removed last, after the measure that referred to it is gone.
            Write(reaper, () => prefs.DeleteGroup(owner));
        });

        [Fact]
        public void MeasureFindFiltersAndStatusLists() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            decimal resource = NewResource();
            var made = new List<Measure>
            {
                NewMeasure(resource, MeasureStatus.Published, "Ada"),
                NewMeasure(resource, MeasureStatus.Published, "Bob"),
                NewMeasure(resource, MeasureStatus.Canceled, "Cy"),
            };
            // Only the cancelled measure gets a distinct reference, so the reference filter below
            // can match exactly one row.
            made[2].Reference = "special";
            // All three saves share one transaction. The finally block deletes them whichever
            // assertion fails.
            Write(reaper, () => made.ForEach(x => dao.Save(x)));
            try
            {
                // Filters build up on one object. Published leaves two rows. Adding the two-letter
                // responsible fragment then leaves only the second measure, so responsible is
                // matched on part of its text.
                Assert.Equal(3, dao.Find(Filter(resource)).Count);
                Measure f = Filter(resource);
                f.Status = MeasureStatus.Published;
                Assert.Equal(2, dao.Find(f).Count);
                f.Responsible = "Bo";
                Assert.Equal(made[1].Id, dao.Find(f).Single().Id);

                // In a fresh filter, the fragment matches only the cancelled measure's reference,
                // so reference is also matched on part of its text. Adding an emission one day
                // after the measures' own then leaves nothing.
                f = Filter(resource);
                f.Reference = "speci";
                Assert.Equal(made[2].Id, dao.Find(f).Single().Id);
                f.Emission = new DateTime(2024, 3, 2);
                Assert.Empty(dao.Find(f));

                // The second argument is a comma-separated list of status codes. By the asserts,
                // codes 1 and 3 together return all three rows, and 3 alone returns only the
                // cancelled one.
                Assert.Equal(3, dao.Find(Filter(resource), "1, 3").Count);
                Assert.Equal(made[2].Id, dao.Find(Filter(resource), "3").Single().Id);
            }
            finally { Write(reaper, () => made.ForEach(x => dao.Delete(x))); }
        });

        [Fact]
        public void MeasureFindByTextAndPublicationWindow() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            var prefs = new AdmMsrPreferencesDaoSp(reaper);
            decimal resource = NewResource();
            var owner = new MeasureOwner { Resource = new Resource { Id = resource }, Name = "Mayor", Type = MeasureModels.PoliticalUnit };
            var t1 = new MeasureType { Owner = owner, Name = "Decree" };
            var t2 = new MeasureType { Owner = owner, Name = "Order" };
            // One owner with two types. The loop gives the first type to one measure and the
            // second type to two.
            Write(reaper, () => { prefs.Save((IElementGroup)owner); prefs.Save((IElement)t1); prefs.Save((IElement)t2); });
            var made = new List<Measure>();
            foreach (var t in new[] { t1, t2, t2 })
            {
                Measure m = NewMeasure(resource, MeasureStatus.Published, "Ada");
                m.Owner = new MeasureOwner { Id = owner.Id };
                m.Type = new MeasureType { Id = t.Id };
                made.Add(m);
            }
            // The third measure differs in area, and its emission falls before the publication
            // window used further down.
            made[2].Area = MeasureArea.Others;
            made[2].Emission = new DateTime(2023, 1, 1);
            Write(reaper, () => made.ForEach(x => dao.Save(x)));
            try
            {
                // FindByText takes the filter, a status list and a comma-separated list of type
                // ids. With both types listed, all three measures match, and the rows come back
                // with their type and owner names filled in.
                List<Measure> found = dao.FindByText(Filter(resource), "1", t1.Id + "," + t2.Id);
                Assert.Equal(3, found.Count);
                Assert.Equal("Decree", found.Single(x => x.Id == made[0].Id).Type.Name);
                Assert.Equal("Mayor", found[0].Owner.Name);
                // Listing only the second type gives the two measures that use it.
                Assert.Equal(2, dao.FindByText(Filter(resource), "1", t2.Id.ToString()).Count);
                Measure f = Filter(resource);
                // The area on the filter narrows the result to the single measure with the other
                // area. A null type list applies no type restriction here.
                f.Area = MeasureArea.Others;
                Assert.Equal(made[2].Id, dao.FindByText(f, "1", null).Single().Id);

                // This overload also restricts by the Preference's publication window. The window
                // covers the emission of the first two measures but not the third, so two remain.
                // An empty Preference with no window returns all three.
                var window = new Preference { WindowPublicationFrom = new DateTime(2024, 1, 1), WindowPublicationTo = new DateTime(2024, 12, 31) };
                found = dao.FindByText(Filter(resource), window, "1", null);
                Assert.Equal(2, found.Count);
                Assert.DoesNotContain(found, x => x.Id == made[2].Id);
                Assert.Equal("Order", found.Single(x => x.Id == made[1].Id).Type.Name);
                Assert.Equal(3, dao.FindByText(Filter(resource), new Preference(), "1", null).Count);
            }
            finally { Write(reaper, () => { made.ForEach(x => dao.Delete(x)); prefs.DeleteGroup(owner); }); }
        });

        [Fact]
        public void MeasureFindResponsible() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            decimal resource = NewResource();
            // A unique name prefix keeps the search clear of other tests' rows, since
            // FindResponsible is given no resource.
            string name = TestDb.Unique("resp");
            var made = new List<Measure>
            {
                NewMeasure(resource, MeasureStatus.Published, name + " Bianchi"),
                NewMeasure(resource, MeasureStatus.Published, name + " Anselmi"),
                NewMeasure(resource, MeasureStatus.Published, name + " Anselmi"),
            };
            Write(reaper, () => made.ForEach(x => dao.Save(x)));
            try
            {
                // The expected result is distinct names in ascending order. The two identical
                // entries collapse into one, and the surname sorting first comes first.
                Assert.Equal(new[] { name + " Anselmi", name + " Bianchi" }, dao.FindResponsible(new Measure { Responsible = name }));
                // Notes acts as a further text filter on the names. With part of one surname set
                // there, only that name remains.
                Assert.Equal(new[] { name + " Bianchi" }, dao.FindResponsible(new Measure { Responsible = name, Notes = "Bian" }));
            }
            finally { Write(reaper, () => made.ForEach(x => dao.Delete(x))); }
        });

        [Fact]
        public void MeasurePublishAndCancel() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            decimal resource = NewResource();
            // Starts in the compiled but unpublished status.
            Measure m = NewMeasure(resource, MeasureStatus.UnpublishedCompiled, "Ada");
            Write(reaper, () => dao.Save(m));
            try
            {
                // A probe holding only id and resource is reused for each reload, so the checks
                // read the stored row rather than the in-memory m.
                var probe = new Measure { Id = m.Id, Resource = new Resource { Id = resource } };
                // The target status is set on the object before Publish and Cancel run, and each
                // reload confirms it was stored.
                m.Status = MeasureStatus.Published;
                Write(reaper, () => dao.Publish(m));
                Assert.Equal(MeasureStatus.Published, dao.Load(probe).Status);

                m.Status = MeasureStatus.Canceled;
                m.NotesCancellation = "wrong date";
                Write(reaper, () => dao.Cancel(m));
                Measure loaded = dao.Load(probe);
                Assert.Equal(MeasureStatus.Canceled, loaded.Status);
                Assert.Equal("wrong date", loaded.NotesCancellation);
                // Cancel stores the status and its note but leaves other fields, such as Object,
                // as they were.
                Assert.Equal("object", loaded.Object);
            }
            finally { Write(reaper, () => dao.Delete(m)); }
        });

        /// <summary>Builds a measure with two groups, two attachments in the first and two files
        /// in its first attachment.</summary>
        static Measure SaveTree(AdmMsrDaoSp dao, IConnectionReaper reaper, decimal resource)
        {
            Measure m = NewMeasure(resource, MeasureStatus.Published, "Ada");
            Write(reaper, () =>
            {
                // Order matters: measure, then groups, then attachments, then files. Each save
                // gives the id that the next level's parent reference needs.
                dao.Save(m);
                var g1 = new Group { Measure = m, GroupType = AttachmentType.Summary, Status = AttachmentStatus.Published };
                var g2 = new Group { Measure = m, GroupType = AttachmentType.DocumentsReference, Status = AttachmentStatus.Inserted };
                dao.Save(g1); dao.Save(g2);
                var a1 = new Attachment { Group = g1, Description = "first", Status = AttachmentStatus.Published };
                var a2 = new Attachment { Group = g1, Description = "second", Status = AttachmentStatus.Inserted };
                dao.Save(a1); dao.Save(a2);
                dao.Save(new File { Attachment = a1, Source = "a.pdf", Status = AttachmentStatus.Published });
                // The cast selects the IAttachmentFile overload. The file asserts later find both
                // files, so either overload stores a file.
                dao.Save((IAttachmentFile)new File { Attachment = a1, Source = "b.pdf", Status = AttachmentStatus.Inserted });
                // The in-memory lists are filled by hand so tests can reach the saved groups and
                // attachments through m.
                m.AttachmentGroups = new List<Group> { g1, g2 };
                g1.GroupAttachments = new List<Attachment> { a1, a2 };
            });
            return m;
        }

        [Fact]
        public void MeasureAttachmentTreeListsAndLoads() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            decimal resource = NewResource();
            Measure m = SaveTree(dao, reaper, resource);
            try
            {
                Group g1 = m.AttachmentGroups[0];
                Attachment a1 = g1.GroupAttachments[0];

                // LoadAll returns the whole tree. Groups come in saved order, each pointing back
                // to the same loaded measure instance, with attachments and files in saved order
                // too.
                Measure all = dao.LoadAll(new Measure { Id = m.Id, Resource = new Resource { Id = resource } });
                Assert.Equal(new List<AttachmentType> { AttachmentType.Summary, AttachmentType.DocumentsReference }, all.AttachmentGroups.Select(g => g.GroupType).ToList());
                Assert.Same(all, all.AttachmentGroups[0].Measure);
                Assert.Equal(new[] { "first", "second" }, all.AttachmentGroups[0].GroupAttachments.Select(a => a.Description));
                Assert.Equal(new[] { "a.pdf", "b.pdf" }, all.AttachmentGroups[0].GroupAttachments[0].AttachmentFiles.Select(f => f.Source));

                // The group listing filtered by type returns only the second group.
                var byType = dao.AttachmentGroups(new Group { Measure = m, GroupType = AttachmentType.DocumentsReference });
                Assert.Equal(m.AttachmentGroups[1].Id, byType.Single().Id);
                Assert.Equal(2, dao.Attachments(new Attachment { Group = g1 }).Count);

                // The cast selects the IAttachmentGroup overload of LoadAll, which loads one group
                // with its attachments and their files.
                var group = (Group)dao.LoadAll((IAttachmentGroup)new Group { Id = g1.Id, Measure = m });
                Assert.Equal(AttachmentStatus.Published, group.Status);
                Assert.Equal(2, group.GroupAttachments[0].AttachmentFiles.Count);
                // the group is found only while its measure has the status given
                Assert.Null(dao.Load(new Group { Id = g1.Id, Measure = new Measure { Id = m.Id, Status = MeasureStatus.Canceled } }));

                var att = (Attachment)dao.LoadAll((IAttachment)new Attachment { Id = a1.Id, Group = g1 });
                Assert.Equal("first", att.Description);
                Assert.Equal(2, att.AttachmentFiles.Count);
                // Loading an attachment through a group it does not belong to yields null, so the
                // group is part of the key.
                Assert.Null(dao.Load(new Attachment { Id = a1.Id, Group = m.AttachmentGroups[1] }));

                // The loaded file's Attachment is set to a1 before the file is used in the lookup
                // by group and file.
                File fa = att.AttachmentFiles[0];
                fa.Attachment = a1;
                var file = (File)dao.Load((IAttachmentGroup)g1, (IAttachmentFile)fa);
                Assert.Equal("a.pdf", file.Source);
                // the file read again is the same file, in a hash set too; null is no file
                Assert.Single(new HashSet<File> { file, fa });
                Assert.False(file.Equals((File)null));
                // The same file id with a status other than the stored one is not found, so status
                // takes part in the lookup.
                Assert.Null(dao.Load(g1, new File { Id = fa.Id, Attachment = a1, Status = AttachmentStatus.Inserted }));
            }
            finally { Write(reaper, () => dao.Delete(m)); }
        });

        [Fact]
        public void MeasureAttachmentSaveUpdateAndDelete() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            decimal resource = NewResource();
            Measure m = SaveTree(dao, reaper, resource);
            try
            {
                Group g1 = m.AttachmentGroups[0];
                Attachment a1 = g1.GroupAttachments[0], a2 = g1.GroupAttachments[1];
                // The files of a1 are read before any change, so their ids are at hand for the
                // deletes below.
                List<File> files = dao.AttachmentFiles(a1);
                decimal? a2Id = a2.Id;
                a2.Description = "renamed";
                // Objects that already have ids are updated in place, as the unchanged a2 id
                // shows.
                g1.Status = AttachmentStatus.Inserted;
                Write(reaper, () => { dao.Save((IAttachment)a2); dao.Save((IAttachmentGroup)g1); });
                Assert.Equal(a2Id, a2.Id);
                Assert.Equal("renamed", dao.Load(a2).Description);
                Assert.Equal(AttachmentStatus.Inserted, dao.AttachmentGroups(m)[0].Status);

                // Starts at -1, so a 0 afterwards can only have come from the delete.
                int n = -1;
                // a file is deleted only under its own attachment
                Write(reaper, () => n = dao.DeleteFile(new File { Id = files[0].Id, Attachment = a2 }));
                Assert.Equal(0, n);
                Write(reaper, () => n = dao.DeleteFile(files[0]));
                Assert.Equal(1, n);
                Assert.Single(dao.AttachmentFiles(a1));

                // the attachment goes with its remaining file, and both are counted
                Write(reaper, () => n = dao.DeleteAttachment(a1));
                Assert.Equal(2, n);
                Assert.Equal(new[] { "renamed" }, dao.Attachments(g1).Select(a => a.Description));
                // After the attachment is deleted its file list is empty, so no file is left
                // without its attachment.
                Assert.Empty(dao.AttachmentFiles(a1));
            }
            finally { Write(reaper, () => dao.Delete(m)); }
            // Runs after the finally deletes the measure, and expects no groups left, so deleting
            // a measure removes its groups too.
            Assert.Empty(dao.AttachmentGroups(m));
        });

        [Fact]
        public void MeasureDocumentInResourceAndForeignTypes() => WithDb(reaper =>
        {
            var dao = new AdmMsrDaoSp(reaper);
            decimal resource = NewResource();
            Measure m = SaveTree(dao, reaper, resource);
            try
            {
                // The id of the first file of the first attachment in the first group.
                decimal fileId = dao.AttachmentFiles(m.AttachmentGroups[0].GroupAttachments[0])[0].Id.Value;
                // A document counts as in a resource only for its own measure's resource. The next
                // resource id gives false.
                Assert.True(dao.IsDocumentInResource(fileId, resource));
                Assert.False(dao.IsDocumentInResource(fileId, resource + 1));

                // the interface methods take only this module's attachment types
                var foreign = new It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments.File();
                // Both Save and DeleteFile are expected to throw the cast exception for the other
                // module's File, rather than accept it.
                Assert.Throws<InvalidCastException>(() => dao.Save(foreign));
                Assert.Throws<InvalidCastException>(() => dao.DeleteFile(foreign));
            }
            finally { Write(reaper, () => dao.Delete(m)); }
        });
    }

    /// <summary>Measure preferences, owners and types: AdmMsrPreferencesDaoSp.</summary>
    public class MeasuresPreferencesTests
    {
        [Fact]
        public void PreferencesSetupWhenNotSet() => MeasuresTests.WithDb(reaper =>
        {
            var dao = new AdmMsrPreferencesDaoSp(reaper);
            // A fresh resource has no preferences yet, so IsPreferencesSet is false and LoadAll
            // returns null.
            var pr = new Preference { Resource = new Resource { Id = MeasuresTests.NewResource() }, Model = MeasureModels.PoliticalUnit };
            Assert.False(dao.IsPreferencesSet(pr));
            Assert.Null(dao.LoadAll(pr));
            // Setup creates the preferences for this resource and model, after which
            // IsPreferencesSet reports true.
            MeasuresTests.Write(reaper, () => dao.Setup(pr));
            Assert.True(dao.IsPreferencesSet(pr));
            // a second setup keeps what is there
            MeasuresTests.Write(reaper, () => dao.Setup(pr));

            // LoadAll returns the preference with its group preferences: two entries, Summary
            // first, then DocumentsReference.
            Preference loaded = dao.LoadAll(pr);
            Assert.Equal(MeasureModels.PoliticalUnit, loaded.Model);
            Assert.Equal(pr.Resource.Id, loaded.Resource.Id);
            Assert.Equal(new List<AttachmentType> { AttachmentType.Summary, AttachmentType.DocumentsReference }, loaded.GroupPreferences.Select(g => g.Type).ToList());
            // another model of the same resource is still not set
            Assert.False(dao.IsPreferencesSet(new Preference { Resource = pr.Resource, Model = MeasureModels.AdministrativeLeadersAndHeadsOfService }));
        });

        [Fact]
        public void PreferencesSaveLoadAndGroupTypes() => MeasuresTests.WithDb(reaper =>
        {
            var dao = new AdmMsrPreferencesDaoSp(reaper);
            var pr = new Preference
            {
                Resource = new Resource { Id = MeasuresTests.NewResource() }, Model = MeasureModels.AdministrativeLeadersAndHeadsOfService,
                WindowPublicationFrom = new DateTime(2024, 1, 1), WindowPublicationTo = new DateTime(2024, 6, 30)
            };
            // The group preference refers to its preference, so pr is saved before gp in the same
            // transaction.
            var gp = new GroupPreference { Preference = pr, Visibility = AttachmentStatus.Inserted, Type = AttachmentType.Summary };
            MeasuresTests.Write(reaper, () => { dao.Save(pr); dao.Save(gp); });
            Assert.True(pr.Id.HasValue);
            // The second round updates pr and gp by their ids and adds a second group preference.
            // gp must keep its id.
            decimal? gpId = gp.Id;
            gp.Visibility = AttachmentStatus.Published;
            pr.WindowPublicationTo = new DateTime(2024, 12, 31);
            MeasuresTests.Write(reaper, () =>
            {
                dao.Save(pr);
                dao.Save(gp);
                dao.Save(new GroupPreference { Preference = pr, Visibility = AttachmentStatus.Inserted, Type = AttachmentType.DocumentsReference });
            });
            Assert.Equal(gpId, gp.Id);

            // A load by resource and model, with no id, finds the saved row and returns the
            // updated window end.
            Preference loaded = dao.Load(new Preference { Resource = pr.Resource, Model = pr.Model });
            Assert.Equal(pr.Id, loaded.Id);
            Assert.Equal(new DateTime(2024, 1, 1), loaded.WindowPublicationFrom);
            Assert.Equal(new DateTime(2024, 12, 31), loaded.WindowPublicationTo);
            List<GroupPreference> groups = dao.GroupPreferences(loaded);
            // Group preferences come back in saved order: the updated one with its new visibility,
            // then the one added later.
            Assert.Equal(new List<AttachmentStatus> { AttachmentStatus.Published, AttachmentStatus.Inserted }, groups.Select(g => g.Visibility).ToList());

            // ListGroupType is given only a model. For this model it gives the same two group
            // types in the same order.
            List<MeasureModelGroupType> types = dao.ListGroupType(new Preference { Model = MeasureModels.PoliticalUnit });
            Assert.Equal(new List<AttachmentType> { AttachmentType.Summary, AttachmentType.DocumentsReference }, types.Select(t => t.GroupType).ToList());
        });

        [Fact]
        public void PreferencesOwnersFindAndList() => MeasuresTests.WithDb(reaper =>
        {
            var dao = new AdmMsrPreferencesDaoSp(reaper);
            var resource = new Resource { Id = MeasuresTests.NewResource() };
            // Two owners of one model with different validity ranges, one owner of another model,
            // and one owner with neither name nor type.
            var o1 = new MeasureOwner { Resource = resource, Name = "Alpha office", Notes = "n", Type = MeasureModels.PoliticalUnit, ValidFrom = new DateTime(2020, 1, 1), ValidTo = new DateTime(2020, 12, 31) };
            var o2 = new MeasureOwner { Resource = resource, Name = "Beta office", Type = MeasureModels.PoliticalUnit, ValidFrom = new DateTime(2021, 1, 1) };
            var o3 = new MeasureOwner { Resource = resource, Name = "Gamma office", Type = MeasureModels.AdministrativeLeadersAndHeadsOfService };
            var empty = new MeasureOwner { Resource = resource };
            MeasuresTests.Write(reaper, () => { dao.Save((IElementGroup)o1); dao.Save((IElementGroup)o2); dao.Save((IElementGroup)o3); dao.Save((IElementGroup)empty); });
            try
            {
                // an empty owner is not written
                Assert.Null(empty.Id);
                MeasureOwner got = dao.GetOwner(new MeasureOwner { Id = o1.Id });
                Assert.Equal("Alpha office", got.Name);
                Assert.Equal(new DateTime(2020, 12, 31), got.ValidTo);

                // Three owners for the resource, because the empty one was never written.
                Assert.Equal(3, dao.Find(new MeasureOwner { Resource = resource }).Count);
                // Filtering by model keeps the first two in saved order. A name fragment matches
                // the single owner whose name contains it.
                Assert.Equal(new[] { o1.Id, o2.Id }, dao.Find(new MeasureOwner { Resource = resource, Type = MeasureModels.PoliticalUnit }).Select(o => o.Id));
                Assert.Equal(o2.Id, dao.Find(new MeasureOwner { Resource = resource, Name = "Beta" }).Single().Id);

                // With a ValidFrom set, ListOwner keeps only the second owner: the first one's
                // validity ends earlier and the second has no end. With ValidFrom cleared,
                // ElementGroups returns both owners of the model.
                var filter = new MeasureOwner { Resource = resource, Type = MeasureModels.PoliticalUnit, ValidFrom = new DateTime(2022, 5, 1) };
                Assert.Equal(o2.Id, dao.ListOwner(filter).Single().Id);
                filter.ValidFrom = null;
                Assert.Equal(2, dao.ElementGroups(filter).Count);
            }
            finally { MeasuresTests.Write(reaper, () => { dao.DeleteGroup(o1); dao.DeleteGroup(o2); dao.DeleteGroup(o3); }); }
        });

        [Fact]
        public void PreferencesTypesAsElementsSaveLoadDelete() => MeasuresTests.WithDb(reaper =>
        {
            var dao = new AdmMsrPreferencesDaoSp(reaper);
            var owner = new MeasureOwner { Resource = new Resource { Id = MeasuresTests.NewResource() }, Name = "Office", Type = MeasureModels.PoliticalUnit };
            // The first type has an end of validity, the second has none.
            var t1 = new MeasureType { Owner = owner, Name = "Decree", Notes = "d", ValidTo = new DateTime(2020, 12, 31) };
            var t2 = new MeasureType { Owner = owner, Name = "Order" };
            MeasuresTests.Write(reaper, () => { dao.Save((IElementGroup)owner); dao.Save((IElement)t1); dao.Save((IElement)t2); });
            decimal? t1Id = t1.Id;
            t1.Notes = "changed";
            MeasuresTests.Write(reaper, () => dao.Save((IElement)t1));
            Assert.Equal(t1Id, t1.Id);

            // The IElement overload of LoadAll loads one type and carries its owner's id in
            // IdOwner.
            var loaded = (MeasureType)dao.LoadAll((IElement)new MeasureType { Id = t1.Id });
            Assert.Equal("changed", loaded.Notes);
            Assert.Equal(owner.Id, loaded.IdOwner);
            Assert.Equal("Order", dao.GetType(new MeasureType { Id = t2.Id }).Name);

            // The IElementGroup overload loads the owner together with its types, in saved order.
            var group = (MeasureOwner)dao.LoadAll((IElementGroup)new MeasureOwner { Id = owner.Id });
            Assert.Equal("Office", group.Name);
            Assert.Equal(new[] { t1.Id, t2.Id }, group.Elements.Select(e => e.Id));
            Assert.Equal(2, dao.Elements(owner).Count);
            // With a ValidFrom after the first type's end, ListType keeps only the type with no
            // end date.
            Assert.Equal(t2.Id, dao.ListType(new MeasureType { Owner = owner, ValidFrom = new DateTime(2022, 1, 1) }).Single().Id);
            // An owner cast to IElement is rejected with a cast exception.
            Assert.Throws<InvalidCastException>(() => dao.Save((IElement)owner));

            // DeleteElement removes one type and reports one row.
            int n = 0;
            MeasuresTests.Write(reaper, () => n = dao.DeleteElement(t1));
            Assert.Equal(1, n);
            Assert.Null(dao.GetType(new MeasureType { Id = t1.Id }));
            // the owner goes with its remaining type, and both are counted
            MeasuresTests.Write(reaper, () => n = dao.DeleteGroup(owner));
            Assert.Equal(2, n);
            // After the group delete, the owner lookup, its full load and its type list all come
            // back empty.
            Assert.Null(dao.GetOwner(owner));
            Assert.Null(dao.LoadAll((IElementGroup)owner));
            Assert.Empty(dao.ListType(new MeasureType { Owner = owner }));
        });
    }
}
