/*
 * Declares data access for staff members. Load, LoadWithRnmAndRle, Save and Delete work on the
 * domain Member, while LoadAll, Find and FindByText return view RecordOfStaffMember objects, and
 * the roles and renumerations of a member are listed separately.
 */
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent.Staff;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;
using System;
using System.Collections.Generic;
using view=It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm.Staff
{
    public interface IAdmStfEmployeesDao
    {
        view.RecordOfStaffMember LoadAll(Member demo);
        int Delete(Member demo);
        /// <summary>
        /// Statuses are passed as one comma-separated string, and FindByText also takes the types
        /// as a comma-separated string.
        /// </summary>
        List<view.RecordOfStaffMember> Find(view.RecordOfStaffMember demo, String commaseparatedstatus);
        List<view.RecordOfStaffMember> FindByText(view.RecordOfStaffMember demo, String commaseparatedstatus, String commaseparatedtype);

        List<Role> ListRoles(Member demo);
        List<Renumeration> ListRenumeration(Member demo);

        Member Load(Member demo);
        MemberWithRnmAndRle LoadWithRnmAndRle(Member demo);
        Member Save(Member demo);
    }
}
