/*
 * Declares data access for attachment groups, attachments and their files. The list methods step
 * down from group to attachment to file, the Compile methods build an Attachment, File or Group
 * from a SqlDataReader row, and the two Save overloads store an attachment or a group.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments;
using It.Garvanex.Db.Model.View.Attachments;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm
{
    public interface IAdmTrnAttachmentDao
    {
        List<IAttachmentGroup> AttachmentGroups(IAttachmentGroup group);
        List<IAttachmentFile> AttachmentFiles(IAttachment demo);
        List<IAttachment> Attachments(IAttachmentGroup grp);

        Attachment CompileAttachmentFromReader(SqlDataReader reader, bool bo);
        File CompileFileFromReader(SqlDataReader reader, bool bo);
        Group CompileGroupFromReader(SqlDataReader reader, bool bo);

        int FatherType { get; set; }

        Attachment Save(Attachment demo);
        Group Save(Group demo);
    }
}
