/*
 * Tests the staff data-access classes: members stored under a transparency record, together with
 * their roles and pay entries. SaveMember creates a member on a record made with
 * TransparencyTests.SaveRecord, and Cleanup deletes the member before the record, in that order.
 * Each write runs in its own committed transaction. In finally the tests only close the
 * connection, so each test deletes the rows it made at its own end.
 */
using System;
using System.Linq;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm.Staff;
using It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;
using Record = It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Record;

namespace It.Tests
{
    public class StaffTests
    {
        private static Member SaveMember(IConnectionReaper reaper, Record record, string name, string surname)
        {
            reaper.BeginTransaction();
            // Save returns the stored member with its Id set. Every member made here is Internal
            // and has the same fiscal code.
            Member member = new AdmStfEmployeesDaoSp(reaper).Save(new Member { Record = record, Name = name, Surname = surname, FiscalCode = "RSSDAA80A01H501U", Type = MmbTypes.Internal });
            reaper.CommitTransaction();
            return member;
        }

        private static void Cleanup(IConnectionReaper reaper, Member member)
        {
            reaper.BeginTransaction();
            // The member is deleted before its record, matching the order in the delete test
            // below.
            new AdmStfEmployeesDaoSp(reaper).Delete(member);
            reaper.CommitTransaction();
            TransparencyTests.DeleteRecord(reaper, member.Record);
        }

        [Fact]
        public void StaffMemberSaveLoadAllWithRolesAndRemunerationDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmStfEmployeesDaoSp(reaper);
                decimal resource = TransparencyTests.UniqueId();
                Record record = TransparencyTests.SaveRecord(reaper, resource, RcdType.Manager, RcdStatus.Published);
                Member member = SaveMember(reaper, record, "Ada", "Rossi");
                Assert.True(member.Id > 0);

                reaper.BeginTransaction();
                member.Surname = "Bianchi";
                // Saving a member that already has an Id updates it and returns the same Id.
                Assert.Equal(member.Id, dao.Save(member).Id);
                var roles = new AdmStfRoleDaoSp(reaper);
                var pay = new AdmStfRenumerationDaoSp(reaper);
                // Two roles and two pay entries are saved for the member, in the order the lists
                // below expect.
                roles.Save(new Role { Employee = member, Type = RleTypes.TopPosition, Company = "c", Office = "o1", Description = "d1" });
                roles.Save(new Role { Employee = member, Type = RleTypes.Other, Company = "c", Office = "o2", Description = "d2" });
                pay.Save(new Renumeration { Employee = member, Amount = 1234.56m, Type = RnmTypes.FixedPosition, Year = new DateTime(2020, 1, 1) });
                pay.Save(new Renumeration { Employee = member, Amount = 10m, Type = RnmTypes.VarResult, Year = new DateTime(2021, 1, 1) });
                reaper.CommitTransaction();

                // Load matches on the member Id and on the resource of its record.
                Member loaded = dao.Load(new Member { Id = member.Id, Record = new Record { Resource = new Resource { Id = resource } } });
                Assert.Equal("Bianchi", loaded.Surname);
                Assert.Equal(MmbTypes.Internal, loaded.Type);
                Assert.Equal(record.Id, loaded.Record.Id);
                // By its record alone, and not under another resource.
                Assert.Equal(member.Id, dao.Load(new Member { Record = new Record { Id = record.Id } }).Id);
                // The same member under another resource gives null.
                Assert.Null(dao.Load(new Member { Id = member.Id, Record = new Record { Resource = new Resource { Id = resource + 1 } } }));

                // LoadAll returns the record with the member nested in it as Employee, with the
                // record's type, status and resource filled in.
                RecordOfStaffMember all = dao.LoadAll(new Member { Id = member.Id });
                Assert.Equal(record.Id, all.Id);
                Assert.Equal(RcdType.Manager, all.Type);
                Assert.Equal(RcdStatus.Published, all.Status);
                Assert.Equal(resource, all.Resource.Id);
                Assert.Equal("Ada", all.Employee.Name);
                // Employee is the richer member type that also carries roles and pay entries.
                var rich = Assert.IsType<It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent.Staff.MemberWithRnmAndRle>(all.Employee);
                Assert.Equal(new[] { "o1", "o2" }, rich.Roles.Select(r => r.Office).ToArray());
                // Roles and pay entries come back in the order they were saved.
                Assert.Equal(new[] { 1234.56m, 10m }, rich.Renumerations.Select(r => r.Amount.Value).ToArray());

                // Returns the member alone, with its roles and pay entries, and without the record
                // around it.
                var withBoth = dao.LoadWithRnmAndRle(new Member { Id = member.Id });
                Assert.Equal("Bianchi", withBoth.Surname);
                Assert.Equal(new[] { RleTypes.TopPosition, RleTypes.Other }, withBoth.Roles.Select(r => r.Type).ToArray());
                Assert.Equal(new DateTime(2021, 1, 1), withBoth.Renumerations[1].Year);
                Assert.Equal(RnmTypes.VarResult, withBoth.Renumerations[1].Type);

                // The rows affected count the member, its two roles and its two pay entries.
                reaper.BeginTransaction();
                Assert.Equal(5, dao.Delete(member));
                // Once the member is gone, a second delete affects no rows.
                Assert.Equal(0, dao.Delete(member));
                reaper.CommitTransaction();
                // A member that is not there gives null everywhere; its roles and pay went with it.
                Assert.Null(dao.Load(new Member { Id = member.Id }));
                Assert.Null(dao.LoadAll(new Member { Id = member.Id }));
                Assert.Null(dao.LoadWithRnmAndRle(new Member { Id = member.Id }));
                Assert.Empty(dao.ListRoles(member));
                Assert.Empty(dao.ListRenumeration(member));
                // The record is deleted only after the member.
                TransparencyTests.DeleteRecord(reaper, record);
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void StaffFindByStatusAndByText()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmStfEmployeesDaoSp(reaper);
                decimal resource = TransparencyTests.UniqueId();
                string surname = TestDb.Unique("sur");
                // Three members under one resource with surnames sharing a unique prefix. m1 and
                // m2 are on Manager records with different statuses, and m3 is on a ManagerNhs
                // record that is Canceled.
                Member m1 = SaveMember(reaper, TransparencyTests.SaveRecord(reaper, resource, RcdType.Manager, RcdStatus.Published), "Ada", surname + "a");
                Member m2 = SaveMember(reaper, TransparencyTests.SaveRecord(reaper, resource, RcdType.Manager, RcdStatus.Unpublished), "Bea", surname + "b");
                Member m3 = SaveMember(reaper, TransparencyTests.SaveRecord(reaper, resource, RcdType.ManagerNhs, RcdStatus.Canceled), "Ada", surname + "c");

                var demo = new RecordOfStaffMember { Resource = new Resource { Id = resource }, Type = RcdType.Manager };
                // The second argument is a comma-separated list of statuses. The demo's type
                // excludes m3, so this list gives m1 and m2 in save order.
                var found = dao.Find(demo, "1, 2");
                Assert.Equal(new[] { m1.Id, m2.Id }, found.Select(r => r.Employee.Id).ToArray());
                // Each result is the member's record, with the member nested as Employee.
                Assert.Equal(m1.Record.Id, found[0].Id);
                Assert.Equal(RcdStatus.Published, found[0].Status);
                Assert.Equal(MmbTypes.Internal, found[0].Employee.Type);
                // A shorter status list keeps only m2.
                Assert.Equal(m2.Id, Assert.Single(dao.Find(demo, "2")).Employee.Id);
                // Employee is already present on a new RecordOfStaffMember, which this assignment
                // relies on.
                demo.Employee.Name = "Ada";
                // With no status list, the name filter leaves m1; m3 shares the name but not the
                // record type.
                Assert.Equal(m1.Id, Assert.Single(dao.Find(demo, null)).Employee.Id);

                var text = new RecordOfStaffMember { Resource = new Resource { Id = resource } };
                text.Employee.Surname = surname;
                // The surname prefix matches all three members, and the two lists narrow the
                // result to m1 and m3.
                Assert.Equal(new[] { m1.Id, m3.Id }, dao.FindByText(text, "1,3", "1,3").Select(r => r.Employee.Id).ToArray());
                Assert.Equal(m3.Id, Assert.Single(dao.FindByText(text, null, "3")).Employee.Id);
                // This status list leaves no member.
                Assert.Empty(dao.FindByText(text, "4", null));

                // Each member is removed with its own record.
                foreach (Member m in new[] { m1, m2, m3 })
                    Cleanup(reaper, m);
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void StaffRoleSaveDeleteFindDescriptionAndOffice()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmStfRoleDaoSp(reaper);
                Member member = SaveMember(reaper, TransparencyTests.SaveRecord(reaper, TransparencyTests.UniqueId(), RcdType.Manager, RcdStatus.Published), "Ada", "Rossi");
                string company = TestDb.Unique("co"), other = TestDb.Unique("co"), text = TestDb.Unique("x");

                reaper.BeginTransaction();
                // Save returns the role with its Id set, and the Updated value given here is kept.
                Role r1 = dao.Save(new Role { Employee = member, Type = RleTypes.HeadOfDepartment, Company = company, Office = text + " office", Description = text + " head", Updated = new DateTime(2022, 3, 4) });
                Role r2 = dao.Save(new Role { Employee = member, Type = RleTypes.Other, Company = other, Office = text + " office", Description = text + " deputy" });
                // A third role whose description repeats r1's but whose office differs, to test
                // that results are distinct.
                dao.Save(new Role { Employee = member, Type = RleTypes.Other, Company = company, Office = text + " annex", Description = text + " head" });
                r2.Description = text + " vice";
                // Re-saving r2 with a new description updates it in place under the same Id.
                Assert.Equal(r2.Id, dao.Save(r2).Id);
                reaper.CommitTransaction();

                // Roles are listed through the employees DAO, in save order.
                var listed = new AdmStfEmployeesDaoSp(reaper).ListRoles(member);
                Assert.Equal(3, listed.Count);
                Assert.Equal(new DateTime(2022, 3, 4), listed[0].Updated);
                Assert.Equal(member.Id, listed[0].Employee.Id);
                Assert.Equal(text + " vice", listed[1].Description);

                // Descriptions containing the text come back sorted, each only once: the two "
                // head" roles give a single entry.
                Assert.Equal(new[] { text + " head", text + " vice" }, dao.FindDescription(text, null).ToArray());
                // With a company, only descriptions from that company's roles are listed, so r2's
                // " vice" drops out.
                Assert.Equal(new[] { text + " head" }, dao.FindDescription(text, company).ToArray());
                // Offices of the company's roles, sorted: " annex" before " office".
                Assert.Equal(new[] { text + " annex", text + " office" }, dao.FindOffice(text, company).ToArray());
                // The text must appear in full, so text + " o" matches " office" but not " annex".
                Assert.Equal(new[] { text + " office" }, dao.FindOffice(text + " o", null).ToArray());

                reaper.BeginTransaction();
                Assert.Equal(1, dao.Delete(r1));
                // A second delete finds nothing and reports 0.
                Assert.Equal(0, dao.Delete(r1));
                reaper.CommitTransaction();
                Assert.Equal(2, new AdmStfEmployeesDaoSp(reaper).ListRoles(member).Count);
                // Deletes the member and its record; the two roles left are not deleted by this
                // test.
                Cleanup(reaper, member);
            }
            finally { reaper.Close(); }
        }

        [Fact]
        public void StaffRenumerationSaveDelete()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                var dao = new AdmStfRenumerationDaoSp(reaper);
                Member member = SaveMember(reaper, TransparencyTests.SaveRecord(reaper, TransparencyTests.UniqueId(), RcdType.Manager, RcdStatus.Published), "Ada", "Rossi");

                reaper.BeginTransaction();
                // Save returns the pay entry with its Id; the Year is a date whose day and month
                // are 1 January.
                Renumeration pay = dao.Save(new Renumeration { Employee = member, Amount = 99.5m, Description = "base", Type = RnmTypes.FixedSalaryTable, Year = new DateTime(2023, 1, 1) });
                pay.Amount = 100.25m;
                // Saving again with the Id updates the amount in place.
                Assert.Equal(pay.Id, dao.Save(pay).Id);
                reaper.CommitTransaction();
                var listed = Assert.Single(new AdmStfEmployeesDaoSp(reaper).ListRenumeration(member));
                Assert.Equal(100.25m, listed.Amount);
                Assert.Equal("base", listed.Description);

                reaper.BeginTransaction();
                // Deleting reports 1 for the removed row and then 0.
                Assert.Equal(1, dao.Delete(pay));
                Assert.Equal(0, dao.Delete(pay));
                reaper.CommitTransaction();
                Assert.Empty(new AdmStfEmployeesDaoSp(reaper).ListRenumeration(member));
                Cleanup(reaper, member);
            }
            finally { reaper.Close(); }
        }
    }
}
