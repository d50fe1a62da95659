/*
 * Staff data tied to an administrative record: a member with name, fiscal code and type, the roles
 * a member holds, and amounts paid to a member. Role and Renumeration each refer to a Member as
 * Employee. Role has no constructor, so its Employee starts as null.
 */
using System;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff
{
    [System.Serializable]
    public class Member
    {
        public Member()
        {
            Record = new Record();
            AttachmentGroups = new System.Collections.Generic.List<IAttachmentGroup>();
        }

        public decimal? Id { get; set; }
        public Record Record { get; set; }

        public String Name { get; set; }
        public String Surname { get; set; }
        public String FiscalCode { get; set; }
        public MmbTypes Type { get; set; }

        public System.Collections.Generic.List<IAttachmentGroup> AttachmentGroups { get; set; }
    }

    [Serializable]
    public class Role
    {
        public decimal? Id { get; set; }
        public Member Employee { get; set; }
        public String Company { get; set; }
        public String Office { get; set; }
        public String Description { get; set; }
        public DateTime? Updated { get; set; }
        public RleTypes Type { get; set; }
    }
    
    [Serializable]
    public class Renumeration
    {
        public Renumeration()
        {
            // Creating a Renumeration builds a Member, which builds a Record, which in turn builds
            // an empty User and Resource, so the whole chain is non-null after construction.
            Employee = new Member();
        }

        public decimal? Id { get; set; }
        public Member Employee { get; set; }
        public String Description { get; set; }
        public decimal? Amount { get; set; }
        public RnmTypes Type { get; set; }
        public DateTime? Year { get; set; }
    }
}
