/*
 * Reads and writes attachment groups, attachments and their files through SQL Server stored
 * procedures, turning each result row into a Group, Attachment or File object. The load and list
 * methods build a command on the manager's connection with no transaction, read the rows and pass
 * each one to a Compile…FromReader mapper. LoadAll chains these calls to fill a group with its
 * attachments and each attachment with its files. The save and delete methods enlist the current
 * transaction, and each save copies the id returned in an InputOutput @id parameter back onto the
 * object it was given. The father type set at construction fills in groups saved without one and
 * is sent as @type_father when groups are listed.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Helper.Dao.Sql;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm;
using It.Garvanex.Db.Model.View.Attachments;



namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm{
    /// <summary>
    ///  Salva gli allegati per padre administrative trasparent
    /// </summary>
    public class AdmTrnAttachmentDaoSp : BaseDaoSp, IAttachmentsDao, IAdmTrnAttachmentDao{

        private int fatherType;

        /// <summary>
        /// Messages for the InvalidCastException thrown by the interface-typed Save overloads when
        /// the argument is not the concrete Group or Attachment class.
        /// </summary>
        private const string GROUP_CAST_EXCEPTION_MSG = "this dao pretend to use and instance of It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments.Group";
        private const string ATTACHMENT_CAST_EXCEPTION_MSG = "this dao pretend to use and instance of It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments.Attachment";
        private const string FILE_CAST_EXCEPTION_MSG = "this dao pretend to use and instance of It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments.File";

        /// <summary>
        /// Leaves FatherType at its int default of 0, and can only be called from inside the class.
        /// </summary>
        private AdmTrnAttachmentDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db){

        }

        /// <summary>
        /// The given father type becomes the default for groups saved with FthTypes.NotSet and the
        /// filter value passed to the group list procedure.
        /// </summary>
        public AdmTrnAttachmentDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db, int fathertype)
            : base(db){
            FatherType = fathertype;
        }

        private AdmTrnAttachmentDaoSp(IConnectionReaper db) : base(db){

        }

        /// <summary>
        /// Same as the connection-manager constructor, except that the connections come from an
        /// IConnectionReaper handed to BaseDaoSp.
        /// </summary>
        public AdmTrnAttachmentDaoSp(IConnectionReaper db, int fathertype)
            : base(db){
            FatherType = fathertype;
        }

        /// <summary>
        /// Restituisce il padre degli allegati definiti ad hoc per le pubblicazioni
        /// </summary>
        public int FatherType{
            get { return fatherType; }
            set { fatherType = value; }
        }

        /// <summary>
        /// Restituisce un gruppo conoscendo id e padre
        /// </summary>
        /// <param name="group">Gruppo da caricare</param>
        /// <returns></returns>
        public IAttachmentGroup Load(IAttachmentGroup group){

            // The command gets no transaction. ADO.NET refuses to run such a command on a
            // connection that has a pending local transaction, so these reads can only run while
            // none is open on that connection.
            var c = new SqlCommand("SP_Adm_Trn_Attachment_Group_VIS", Db.getConnection());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id_father", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@id_group", System.Data.SqlDbType.Decimal);
            // Both keys come from the argument: its own Id selects the group, and its IdOwner is
            // sent as the father.
            c.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.Id);
            c.Parameters["@id_father"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.IdOwner);

            using SqlDataReader reader = c.ExecuteReader();
            IAttachmentGroup result = null;

            // Only the first row is mapped. When the procedure returns no row the result stays
            // null, and LoadAll relies on this to stop before querying children.
            if (reader.Read()) {
                result = CompileGroupFromReader(reader, false);
            }

            reader.Close();

            return result;
        }


        /// <summary>
        /// Looks up one attachment by the argument's IdGroup and Id. It returns null when there is
        /// no row; otherwise the attachment's Group holds only an Id, as set by
        /// CompileAttachmentFromReader.
        /// </summary>
        public IAttachment Load(IAttachment demo){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_VIS", Db.getConnection());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id_group", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@id_att", System.Data.SqlDbType.Decimal);
            c.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdGroup);
            c.Parameters["@id_att"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

            using SqlDataReader reader = c.ExecuteReader();
            IAttachment result = null;

            if (reader.Read()) {
                result = CompileAttachmentFromReader(reader, false);
            }

            reader.Close();

            return result;
        }


        /// <summary>
        /// Restituisce la collection di gruppi per padre
        /// </summary>
        /// <param name="group">gruppoo cui leggere i gruppi figli</param>
        /// <returns>Collection di gruppi</returns>
        public List<IAttachmentGroup> AttachmentGroups(IAttachmentGroup group){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_Group_LIST", Db.getConnection());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id_father", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@type_father", System.Data.SqlDbType.Int);
            c.Parameters["@id_father"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.IdOwner);
            // The list is keyed by the argument's IdOwner together with this DAO's FatherType, not
            // by the group's own Id, so the argument only carries the owner id.
            c.Parameters["@type_father"].Value = DbValueConverter.getDbValueFromDecimalNullable(FatherType);

            using SqlDataReader reader = c.ExecuteReader();
            var groups = new List<IAttachmentGroup>();

            // One Group is built per row, in the order the procedure returns them. If there are no
            // rows the result is an empty list, never null.
            while (reader.Read()){
                var loaded = CompileGroupFromReader(reader, false);
                groups.Add(loaded);
            }

            reader.Close();

            return groups;
        }


        /// <summary>
        /// Restituisce la lista di allegati contenuti in un gruppo
        /// </summary>
        /// <param name="grp">Gruppo padre</param>
        /// <returns></returns>
        public List<IAttachment> Attachments(IAttachmentGroup grp){

            // Lists every attachment of one group, keyed only by grp.Id. With no matching rows it
            // returns an empty list.
            var c = new SqlCommand("SP_Adm_Trn_Attachment_ByGroupId_LIST", Db.getConnection());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id_group", System.Data.SqlDbType.Decimal);
            c.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(grp.Id);

            using SqlDataReader reader = c.ExecuteReader();
            List<IAttachment> attachments = new List<IAttachment>();

            while (reader.Read()){
                IAttachment attachment = CompileAttachmentFromReader(reader, false);
                // Stamps each mapped attachment with the queried group id, so every returned item
                // carries grp.Id whatever the row's "group" column held.
                attachment.IdGroup = grp.Id;
                attachments.Add(attachment);
            }

            reader.Close();

            return attachments;
        }

        /// <summary>
        /// Restituisce la lista dei File di un attachment
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<IAttachmentFile> AttachmentFiles(IAttachment demo){

            // Keyed only by demo.Id. The files are mapped one per row, and with no matching rows
            // the result is an empty list.
            var c = new SqlCommand("SP_Adm_Trn_Attachment_File_ByAttId_LIST", Db.getConnection());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id_att", System.Data.SqlDbType.Decimal);
            c.Parameters["@id_att"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

            using SqlDataReader reader = c.ExecuteReader();
            List<IAttachmentFile> files = new List<IAttachmentFile>();

            while (reader.Read()){
                IAttachmentFile attachmentFile = CompileFileFromReader(reader, false);
                files.Add(attachmentFile);
            }

            reader.Close();

            return files;
        }



        public Group Save(Group demo){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_Group_REG", Db.getConnection(), Db.getTransaction());

             c.CommandType = System.Data.CommandType.StoredProcedure;
             var idParameter = c.Parameters.Add("@id", System.Data.SqlDbType.Decimal);
             idParameter.Direction = System.Data.ParameterDirection.InputOutput;
             c.Parameters.Add("@father", System.Data.SqlDbType.Decimal);
             c.Parameters.Add("@father_type", System.Data.SqlDbType.Int);
             c.Parameters.Add("@type", System.Data.SqlDbType.Int);
             c.Parameters.Add("@status", System.Data.SqlDbType.Int);
             c.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
             c.Parameters["@father"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Father);
             // FatherType and Status are enums sent as their int values. FatherType has already
             // been defaulted from this DAO only when the call came through
             // Save(IAttachmentGroup).
             c.Parameters["@father_type"].Value = DbValueConverter.getDbValueFromInt((int) demo.FatherType);
             c.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt(demo.Type);
             c.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int) demo.Status);
             c.ExecuteNonQuery();
             demo.Id = (decimal?) c.Parameters["@id"].Value;
             return demo;
        }


        public Attachment Save(Attachment demo){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_REG", Db.getConnection(), Db.getTransaction());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            var idParameter = c.Parameters.Add("@id", System.Data.SqlDbType.Decimal);
            idParameter.Direction = System.Data.ParameterDirection.InputOutput;
            c.Parameters.Add("@group", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@description", System.Data.SqlDbType.NVarChar);
            c.Parameters.Add("@updated", System.Data.SqlDbType.DateTime);
            c.Parameters.Add("@status", System.Data.SqlDbType.Int);
            c.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            // The group key is demo.Group.Id, the same value as demo.IdGroup.
            c.Parameters["@group"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Group.Id);
            // Description and Updated go through DbValueConverter, the same as the id columns.
            c.Parameters["@description"].Value = DbValueConverter.getDbValueFromString(demo.Description);
            c.Parameters["@updated"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Updated);
            c.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int) demo.Status);
            c.ExecuteNonQuery();
            demo.Id = (decimal?) c.Parameters["@id"].Value;

            return demo;
        }


        /// <summary>
        /// Reloads the group from the database, replacing the caller's reference, then attaches its
        /// attachments and each attachment's files. It makes one file query per attachment, so a
        /// group with 3 attachments costs 1 + 1 + 3 = 5 procedure calls.
        /// </summary>
        public IAttachmentGroup LoadAll(IAttachmentGroup group){

            group = Load(group);
            // If the group is not found, null is returned and no child query runs.
            if (group == null)

                return group;

            group.Attachments = Attachments(group);
            foreach (var attachment in group.Attachments)
                attachment.Files = AttachmentFiles(attachment);

            return group;
        }

        /// <summary>
        /// Same chain for a single attachment: one load and then one file list, so two procedure
        /// calls when found and one when not.
        /// </summary>
        public IAttachment LoadAll(IAttachment att){
            att = Load(att);
            if (att == null)
                return att;
            att.Files = AttachmentFiles(att);
            return att;

        }


        /// <summary>
        /// Six values select the file: the owner, id and status from the group, and the attachment
        /// id, file id and status from the file. The statuses are sent as their int enum values. It
        /// returns null when there is no row.
        /// </summary>
        public IAttachmentFile Load(IAttachmentGroup group, IAttachmentFile file){

            var c = new SqlCommand("SP_Adm_Trn_File_ByParent_VIS", Db.getConnection());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id_father", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@id_group", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@status_group", System.Data.SqlDbType.Int);
            c.Parameters.Add("@id_att", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@id_file", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@status_file", System.Data.SqlDbType.Int);
            c.Parameters["@id_father"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.IdOwner);
            c.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.Id);
            c.Parameters["@status_group"].Value = DbValueConverter.getDbValueFromInt((int) group.Status);
            c.Parameters["@id_att"].Value = DbValueConverter.getDbValueFromDecimalNullable(file.IdAttachment);
            c.Parameters["@id_file"].Value = DbValueConverter.getDbValueFromDecimalNullable(file.Id);
            c.Parameters["@status_file"].Value = DbValueConverter.getDbValueFromInt((int) file.Status);

            using SqlDataReader reader = c.ExecuteReader();
            File loaded = null;
            if (reader.Read()){
                loaded = CompileFileFromReader(reader, false);

            }

            reader.Close();

            return loaded;

        }

        public IAttachmentFile Save(IAttachmentFile file){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_File_REG", Db.getConnection(), Db.getTransaction());

             c.CommandType = System.Data.CommandType.StoredProcedure;
             var idParameter = c.Parameters.Add("@id", System.Data.SqlDbType.Decimal);
             idParameter.Direction = System.Data.ParameterDirection.InputOutput;
             c.Parameters.Add("@attachment", System.Data.SqlDbType.Decimal);
             c.Parameters.Add("@source", System.Data.SqlDbType.NVarChar);
             c.Parameters.Add("@status", System.Data.SqlDbType.Int);
             c.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(file.Id);
             c.Parameters["@attachment"].Value = DbValueConverter.getDbValueFromDecimalNullable(file.IdAttachment);
             c.Parameters["@source"].Value = DbValueConverter.getDbValueFromString(file.Source);
             c.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int) file.Status);
             c.ExecuteNonQuery();
             file.Id = (decimal?) c.Parameters["@id"].Value;
             return file;
        }


        public IAttachment Save(IAttachment att){

            // Only the concrete Attachment class is accepted; any other IAttachment implementation
            // throws. A null Updated is then replaced with the local DateTime.Now, and an existing
            // value is kept.
            if (!(att is Attachment))
                throw new InvalidCastException(ATTACHMENT_CAST_EXCEPTION_MSG);

            ((Attachment) att).Updated = ((Attachment) att).Updated == null ? DateTime.Now : ((Attachment) att).Updated;

            return Save((Attachment) att);

        }


        public IAttachmentGroup Save(IAttachmentGroup group){
            // Only the concrete Group class is accepted. A group whose FatherType is NotSet takes
            // this DAO's value, so a DAO built with fathertype 3 saves it as (FthTypes)3, while an
            // explicit FatherType is left as is.
            if (!(group is Group))
                throw new InvalidCastException(GROUP_CAST_EXCEPTION_MSG);

            ((Group) group).FatherType = ((Group) group).FatherType.Equals(FthTypes.NotSet)
                                             ? (FthTypes) FatherType
                                             : ((Group) group).FatherType;

            return Save((Group) group);

        }

        /// <summary>
        /// Deletes by file id and attachment id inside the current transaction. The value returned
        /// is ExecuteNonQuery's row count, which is -1 when the procedure suppresses counts with
        /// SET NOCOUNT ON.
        /// </summary>
        public int DeleteFile(IAttachmentFile file){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_File_DEL", Db.getConnection(), Db.getTransaction());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id", System.Data.SqlDbType.Decimal);
            c.Parameters.Add("@attachment", System.Data.SqlDbType.Decimal);
            c.Parameters["@id"].Value = file.Id;
            c.Parameters["@attachment"].Value = file.IdAttachment;

            return c.ExecuteNonQuery();

        }

        /// <summary>
        /// Deletes by the attachment id alone, inside the current transaction, and returns
        /// ExecuteNonQuery's count under the same rule as DeleteFile.
        /// </summary>
        public int DeleteAttachment(IAttachment att){

            var c = new SqlCommand("SP_Adm_Trn_Attachment_DEL", Db.getConnection(), Db.getTransaction());

            c.CommandType = System.Data.CommandType.StoredProcedure;
            c.Parameters.Add("@id", System.Data.SqlDbType.Decimal);
            c.Parameters["@id"].Value = att.Id;

            return c.ExecuteNonQuery();
        }


        /// <summary>
        /// Maps the columns id, father, father_type, type and status of the current row, casting
        /// the int columns to their enums. Attachments are not filled here; LoadAll adds them.
        /// </summary>
        public Group CompileGroupFromReader(SqlDataReader reader, bool bo){
            var g = new Group{
                                 Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                                 Father = DbValueConverter.getDbValueToDecimalNullable(reader, "father"),
                                 FatherType = (FthTypes) DbValueConverter.getDbValueToInt(reader, "father_type"),
                                 GroupType = (AttachmentType) DbValueConverter.getDbValueToInt(reader, "type"),
                                 Status = (AttachmentStatus) DbValueConverter.getDbValueToInt(reader, "status")
                             };

            return g;

        }


        /// <summary>
        /// The row's "group" column becomes a Group stub holding only an Id. Files are left unset
        /// until AttachmentFiles or LoadAll fills them.
        /// </summary>
        public Attachment CompileAttachmentFromReader(SqlDataReader reader, bool bo){

            var a = new Attachment{
                                      Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                                      Group = new Group{Id = DbValueConverter.getDbValueToDecimalNullable(reader, "group")},
                                      Description = DbValueConverter.getDbValueToString(reader, "description"),
                                      Updated = DbValueConverter.getDbValueToDateTimeNullable(reader, "updated"),
                                      Status = (AttachmentStatus) DbValueConverter.getDbValueToInt(reader, "status")
                                  };
            return a;

        }


        /// <summary>
        /// The row's "attachment" column becomes an Attachment stub holding only an Id, so the
        /// returned File carries only the key of its owning attachment.
        /// </summary>
        public File CompileFileFromReader(SqlDataReader reader, bool bo){
            var f = new File{
                                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                                Attachment =
                                    new Attachment{
                                                      Id = DbValueConverter.getDbValueToDecimalNullable(reader, "attachment")
                                                  },
                                Source = DbValueConverter.getDbValueToString(reader, "source"),
                                Status = (AttachmentStatus) DbValueConverter.getDbValueToInt(reader, "status")
                            };

            return f;

        }
    }
}
