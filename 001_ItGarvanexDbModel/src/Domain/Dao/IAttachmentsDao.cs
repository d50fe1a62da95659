/*
 * Persistence contract for the hierarchy of attachment groups, attachments and files: loading,
 * saving and deleting them, with the delete methods returning an int.
 */
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Model.Domain.Dao
{
    public interface IAttachmentsDao
    {
        IAttachmentGroup LoadAll(IAttachmentGroup group);
        IAttachment LoadAll(IAttachment att);
        IAttachmentFile Load(IAttachmentGroup grp, IAttachmentFile file);

        IAttachmentGroup Save(IAttachmentGroup group);
        IAttachment Save(IAttachment att);
        IAttachmentFile Save(IAttachmentFile file);

        int DeleteAttachment(IAttachment att);
        int DeleteFile(IAttachmentFile file);
     }
}
