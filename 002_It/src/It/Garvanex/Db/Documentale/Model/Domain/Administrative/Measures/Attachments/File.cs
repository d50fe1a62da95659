using System;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments
{
    /// <summary>
    /// File di un Allegato di Provvedimenti
    /// </summary>
    [Serializable]
    public class File : IAttachmentFile, IEquatable<IAttachmentFile>, IEquatable<File>
    {
        /// <summary>
        /// Identificativo del File.
        /// </summary>
        public virtual decimal? Id { get; set; }
        /// <summary>
        /// Allegato del File.
        /// </summary>
        public virtual Attachment Attachment { get; set; }
        /// <summary>
        /// Identificativo dell'Allegato del File.
        /// </summary>
        public virtual decimal? IdAttachment { get { return Attachment.Id; } set { Attachment.Id = value; } }
        /// <summary>
        /// Origine del File.
        /// </summary>
        public virtual string Source { get; set; }
        /// <summary>
        /// Stato del File.
        /// </summary>
        public virtual AttachmentStatus Status { get; set; }

        /// <summary>
        /// Costruttore del Model del File.
        /// </summary>
        public File()
        {
            Id = null;
            // IdAttachment reads and writes Attachment.Id, so Attachment must be non-null. A new
            // File builds an Attachment, which in turn builds a Group and a Measure.
            Attachment = new Attachment();
            Source = null;
            Status = AttachmentStatus.NotSet;
        }

        /// <summary>
        /// Override Equals per comparazioni su File.
        /// </summary>
        public virtual bool Equals(File other)
        {
            // A File without an Id equals nothing, not even itself. Two files are equal only by
            // Id; for example, Id 5 and Id 5 match whatever their Source is.
            return Id.HasValue && other != null && Id == other.Id;
        }
        /// <summary>
        /// Implementazione IEquatable per comparazioni su File.
        /// </summary>
        public virtual bool Equals(IAttachmentFile other)
        {
            return Id.HasValue && other != null && Id == other.Id;
        }
        /// <summary>
        /// Override Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only File instances compare here. Any other IAttachmentFile passed as object gives
            // false, while Equals(IAttachmentFile) would compare its Id.
            return (obj is File) && Equals((File)obj);
        }
        /// <summary>
        /// Files equal by Id hash by Id too.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
