/*
 * File record linked to its attachment through IdAttachment, with a source and a status.
 */
using System;

namespace It.Garvanex.Db.Model.View.Attachments
{
    public interface IAttachmentFile
    {
        Decimal? Id { get; set; }
        Decimal? IdAttachment { get; set; }
        String Source { get; set; }
        AttachmentStatus Status { get; set; }
    }
}
