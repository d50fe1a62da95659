/*
 * Declares data access for administrative measures and their attachment groups, attachments and
 * files: building objects from a SqlDataReader, searching measures, and loading, saving,
 * publishing, cancelling and deleting them. Several operations have two forms, one on the concrete
 * Measures types and one on the view IAttachment, IAttachmentFile and IAttachmentGroup interfaces.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;
using It.Garvanex.Db.Model.View.Attachments;
using It.Garvanex.Db.Model.View;
using Attachment = It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.Attachment;
using File = It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.File;
using IAttachment = It.Garvanex.Db.Model.View.Attachments.IAttachment;
using IAttachmentFile = It.Garvanex.Db.Model.View.Attachments.IAttachmentFile;
using IAttachmentGroup = It.Garvanex.Db.Model.View.Attachments.IAttachmentGroup;
using Measure = It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Measure;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface IAdmMsrDao
    {
        int Delete(Attachment demo);

        List<File> AttachmentFiles(Attachment demo);

        /// <summary>
        /// Each Compile method takes a SqlDataReader from the caller and a Boolean bo, and returns
        /// a single Attachment, File, Group or Measure.
        /// </summary>
        Attachment CompileAttachmentFromReader(SqlDataReader reader, Boolean bo);
        File CompileFileFromReader(SqlDataReader reader, Boolean bo);
        Group CompileGroupFromReader(SqlDataReader reader, Boolean bo);
        Measure CompileMeasureFromReader(SqlDataReader reader, Boolean bo);
        int Delete(Measure demo);

        /// <summary>
        /// DeleteAttachment and DeleteFile take the view interfaces, while Delete(Attachment) and
        /// DeleteAttachmentFile take the concrete types.
        /// </summary>
        int DeleteAttachment(IAttachment att);

        int DeleteAttachmentFile(File demo);

        int DeleteFile(IAttachmentFile file);

        List<Measure> Find(Measure demo);

        /// <summary>
        /// Status filters, and in FindByText also type filters, each come as one comma-separated
        /// string.
        /// </summary>
        List<Measure> Find(Measure demo, string commaseparatedstatus);

        List<Measure> FindByText(Measure demo, string commaseparatedstatus, string commaseparatedtype);

        /// <summary>
        /// This FindByText overload adds a Preference to the same filters.
        /// </summary>
        List<Measure> FindByText(Measure demo, Preference p, string commaseparatedstatus, string commaseparatedtype);

        List<string> FindResponsible(Measure demo);

        List<Group> AttachmentGroups(Group demo);

        List<Group> AttachmentGroups(Measure demo);

        List<Attachment> Attachments(Attachment att);

        List<Attachment> Attachments(Group grp);

        Attachment Load(Attachment demo);

        Group Load(Group demo);

        Measure Load(Measure demo);

        /// <summary>
        /// A file is loaded through its Group as well as by a File key.
        /// </summary>
        File Load(Group g, File f);

        /// <summary>
        /// The Attachment, Group and Measure LoadAll overloads each sit beside a Load overload for
        /// the same argument type.
        /// </summary>
        Attachment LoadAll(Attachment demo);

        Group LoadAll(Group demo);

        Measure LoadAll(Measure demo);

        IAttachment LoadAll(IAttachment att);

        IAttachmentGroup LoadAll(IAttachmentGroup group);

        Attachment Save(Attachment demo);

        File Save(File demo);

        Group Save(Group demo);

        Measure Save(Measure demo);

        /// <summary>
        /// Publish and Cancel return a Measure, as Save does, whereas every Delete method here
        /// returns an int.
        /// </summary>
        Measure Publish(Measure demo);

        Measure Cancel(Measure demo);

        IAttachment Save(IAttachment att);

        IAttachmentFile Save(IAttachmentFile file);

        IAttachmentGroup Save(IAttachmentGroup group);
    }
}
