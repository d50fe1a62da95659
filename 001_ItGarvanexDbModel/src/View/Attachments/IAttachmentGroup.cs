/*
 * Group of attachments tied to an owner through IdOwner, with a Type, a status and its
 * attachments; Id is nullable, while Type is a non-nullable int.
 */
using System;
using System.Collections.Generic;

namespace It.Garvanex.Db.Model.View.Attachments
{
     /// <summary>
    /// Interfaccia riferimento al gruppo voci/files 
    /// </summary>
    public interface IAttachmentGroup
    {
        Decimal? Id { get; set; }
        Decimal? IdOwner 
        { 
            get; set; 
        }
        Int32 Type 
        { 
            get; set; 
        }
        AttachmentStatus Status { get; set; }
        List<IAttachment> Attachments { get; set; }
    }
}
