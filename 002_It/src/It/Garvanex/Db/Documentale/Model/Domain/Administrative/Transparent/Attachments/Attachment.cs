using System;
using System.Collections.Generic;
using System.Linq;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments
{
    /// <summary>
    /// Allegato di un Atto di done.
    /// </summary>
    [Serializable]
    public class Attachment : IAttachment
    {
        /// <summary>
        /// Identificativo dell'Allegato.
        /// </summary>
        public virtual decimal? Id { get; set; }
        /// <summary>
        /// Gruppo dell'Allegato.
        /// </summary>
        public virtual Group Group { get; set; }
        /// <summary>
        /// Identificativo del Gruppo dell'Allegato.
        /// </summary>
        public virtual decimal? IdGroup { get { return Group.Id; } set { Group.Id = value; } }
        /// <summary>
        /// Descrizione dell'Allegato.
        /// </summary>
        public virtual string Description { get; set; }
        /// <summary>
        /// Data di Aggiornamento dell'Allegato.
        /// </summary>
        public virtual DateTime? Updated { get; set; }
        /// <summary>
        /// File dell'Allegato.
        /// </summary>
        public virtual List<File> AttachmentFiles { get; set; }
        /// <summary>
        /// File dell'Allegato.
        /// </summary>
        public virtual List<IAttachmentFile> Files { get { return AttachmentFiles.Cast<IAttachmentFile>().ToList(); } set { AttachmentFiles = value.Cast<File>().ToList(); } }
        /// <summary>
        /// Stato dell'Allegato.
        /// </summary>
        public virtual AttachmentStatus Status { get; set; }

        /// <summary>
        /// Costruttore del Model dell'Allegato.
        /// </summary>
        public Attachment()
        {
            Id = null;
            // IdGroup reads and writes through Group, so Group must never be null. An empty one is
            // created so the Id can be set before a real group is linked.
            Group = new Group();
            Description = null;
            // Files casts to and from this list, so it must not be null. Updated is left null
            // until assigned.
            AttachmentFiles = new List<File>();
            Status = AttachmentStatus.NotSet;
        }
    }
}
