/*
 * A stored file of a payment attachment: IdAtt references the owning PayAttachment object, and
 * IdRepository holds a repository key as text.
 */
using System;

namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    [Serializable]
    public class PayAttachmentFile : IEquatable<PayAttachmentFile>
    {
        public decimal? Id { get; set; }
        public PayAttachment IdAtt { get; set; }
        public string IdRepository { get; set; }
        
        /// <summary>
        /// Unlike Resource, a file without an Id equals nothing, not even another file without an
        /// Id, so unsaved files stay distinct in list lookups.
        /// </summary>
        public bool Equals(PayAttachmentFile other)
        {
            return this.Id.HasValue && other != null && this.Id == other.Id;
        }

        /// <summary>
        /// A null Id hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
