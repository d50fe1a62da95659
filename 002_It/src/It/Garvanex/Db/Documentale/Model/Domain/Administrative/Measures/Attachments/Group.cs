using System;
using System.Collections.Generic;
using System.Linq;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments
{
    /// <summary>
    /// Gruppo di Allegati di Provvedimenti
    /// </summary>
    [Serializable]
    public class Group : IAttachmentGroup
    {
        /// <summary>
        /// Identificativo del Gruppo.
        /// </summary>
        public virtual decimal? Id { get; set; }
        /// <summary>
        /// Provvedimento del Gruppo.
        /// </summary>
        public virtual Measure Measure { get; set; }
        /// <summary>
        /// Identificativo del Provvedimento del Gruppo.
        /// </summary>
        public virtual decimal? IdOwner { get { return Measure.Id; } set { Measure.Id = value; } }
        /// <summary>
        /// Tipo di Allegato del Gruppo.
        /// </summary>
        public virtual AttachmentType GroupType { get; set; }
        /// <summary>
        /// Tipo di Allegato del Gruppo.
        /// </summary>
        public virtual Int32 Type { get { return (Int32)GroupType; } set { GroupType = (AttachmentType)value; } }
        /// <summary>
        /// Allegati del Gruppo.
        /// </summary>
        public virtual List<Attachment> GroupAttachments { get; set; }
        /// <summary>
        /// Allegati del Gruppo.
        /// </summary>
        public virtual List<IAttachment> Attachments { get { return GroupAttachments.Cast<IAttachment>().ToList(); } set { GroupAttachments = value.Cast<Attachment>().ToList(); } }
        /// <summary>
        /// Stato del Gruppo.
        /// </summary>
        public virtual AttachmentStatus Status { get; set; }

        /// <summary>
        /// Costruttore del Model del Gruppo.
        /// </summary>
        public Group()
        {
            Id = null;
            // IdOwner reads and writes Measure.Id, so Measure must stay non-null. Each new Group
            // also builds a full empty Measure.
            Measure = new Measure();
            // Type exposes this enum as its Int32 value and casts any integer back unchecked.
            GroupType = AttachmentType.UnTyped;
            Status = AttachmentStatus.NotSet;
            // Attachments returns a new list on every read. Adding to that copy leaves
            // GroupAttachments unchanged, so assign Attachments or edit GroupAttachments directly.
            GroupAttachments = new List<Attachment>();
        }
    }
}
