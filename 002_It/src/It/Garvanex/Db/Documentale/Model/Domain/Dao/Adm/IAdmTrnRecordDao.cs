/*
 * Declares data access for transparency records. It covers load, save, publish, cancel and delete
 * of a Record, plus two AttachmentGroups overloads that return the Group list for either a Group
 * or a Record.
 */
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm
{
    public interface IAdmTrnRecordDao
    {
        List<Group> AttachmentGroups(Administrative.Transparent.Attachments.Group demo);
        List<Group> AttachmentGroups(Administrative.Transparent.Record demo);

        Administrative.Transparent.Record Cancel(Administrative.Transparent.Record demo);
        /// <summary>
        /// Delete returns an int, while every other record operation here returns a Record.
        /// </summary>
        int Delete(Administrative.Transparent.Record demo);
        Administrative.Transparent.Record Load(Administrative.Transparent.Record demo);
        Administrative.Transparent.Record Publish(Administrative.Transparent.Record demo);
        Administrative.Transparent.Record Save(Administrative.Transparent.Record demo);
    }
}
