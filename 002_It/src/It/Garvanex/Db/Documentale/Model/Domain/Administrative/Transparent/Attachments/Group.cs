/*
 * Attachment group with an owner, a type and a status. It is exposed through IAttachmentGroup by
 * adapter properties: IdOwner reads and writes Father, and Type converts to and from
 * AttachmentType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments
{
    [Serializable]
    public class Group : IAttachmentGroup
    {
        public Group()
        {
            this.Id = null;
            this.Father = null;
            this.GroupType = AttachmentType.NotSet;
            this.Status = default(AttachmentStatus);
            this.GroupAttachments = new List<Attachment>();
        }

        #region IAttachmentGroup

        public decimal? IdOwner { get { return Father; } set { Father = value; } }
        public int Type { get { return (int)GroupType; } set { GroupType = (AttachmentType)value; } }
        /// <summary>
        /// The getter builds a new list on every call, so adding to it leaves GroupAttachments
        /// unchanged. The setter casts each item, so an element that is not an Attachment throws
        /// InvalidCastException.
        /// </summary>
        public List<IAttachment> Attachments { get { return (new List<IAttachment>(GroupAttachments.Cast<IAttachment>())); } set { GroupAttachments = new List<Attachment>(value.Cast<Attachment>()); } }

        #endregion

        public decimal? Id { get; set; }
        public decimal? Father { get; set; }
        public FthTypes FatherType { get; set; }
        public AttachmentType GroupType { get; set; }
        public AttachmentStatus Status { get; set; }
        public List<Attachment> GroupAttachments { get; set; }
    }
}
