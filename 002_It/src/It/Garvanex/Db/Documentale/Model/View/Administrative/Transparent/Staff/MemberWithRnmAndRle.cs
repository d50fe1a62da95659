/*
 * Serializable Member extended with lists of Renumeration and Role entries. Both constructors
 * start the lists empty, and the second also copies fields from an existing Member.
 */
using System;
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;

namespace It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent.Staff
{
    [Serializable]
    public class MemberWithRnmAndRle : Member
    {
        private List<Renumeration> _Renumerations;
        private List<Role> _Roles;
        public MemberWithRnmAndRle()
        {
            Renumerations = new List<Renumeration>();
            Roles = new List<Role>();
        }

        /// <summary>
        /// Copies six fields from m by plain assignment; a null m throws NullReferenceException at
        /// the first read.
        /// </summary>
        public MemberWithRnmAndRle(Member m)
        {
            Id = m.Id;
            Name = m.Name;
            Record = m.Record;
            Surname = m.Surname;
            FiscalCode = m.FiscalCode;
            Type = m.Type;
            // The lists start empty instead of being taken from m, so a MemberWithRnmAndRle passed
            // in as m loses its entries.
            Renumerations = new List<Renumeration>();
            Roles = new List<Role>();
        }

        public List<Renumeration> Renumerations
        {
            get { return _Renumerations; }
            set { _Renumerations = value; }
        }

        public List<Role> Roles
        {
            get { return _Roles; }
            set { _Roles = value; }
        }
    }
}
