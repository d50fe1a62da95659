/*
 * Attachment entry: a nullable Id, the IdGroup of its group, a description, a status and its list
 * of files.
 */
using System;
using System.Collections.Generic;

namespace It.Garvanex.Db.Model.View.Attachments
{
    /// <summary>
    /// Interfaccia attchament , definisca la coppia voce/file. 
    /// </summary>
    public interface IAttachment
    {
        Decimal? Id { get; set; }
        Decimal? IdGroup { get; set; }
        String Description { get; set; }
        AttachmentStatus Status { get; set; }
        List<IAttachmentFile> Files 
        { 
            get; set; 
        }
    }
}
