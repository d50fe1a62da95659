/*
 * Administrative record with an author, a resource, a type, a status, notes, timestamps and its
 * attachment groups. The constructor fills Author, Resource and AttachmentGroups with empty
 * objects, so a new record has no null references there.
 */
using System;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent
{
    [Serializable]
    public class Record
    {
        public Record()
        {
            Author = new User();
            Resource = new Resource();
            AttachmentGroups = new System.Collections.Generic.List<IAttachmentGroup>();
        }

        public decimal? Id { get; set; }
        public User Author { get; set; }
        public Resource Resource { get; set; }
        public RcdType Type { get; set; }
        public RcdStatus Status { get; set; }
        public String Notes { get; set; }
        public String NotesCancellation { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }
        public System.Collections.Generic.List<IAttachmentGroup> AttachmentGroups{ get; set; }
    }
}
