/*
 * Reads and writes administrative transparency records, their attachment groups and
 * document-to-resource links through SQL Server stored procedures. Each public method builds a
 * SqlCommand on the connection held by the inherited Db, fills typed parameters through
 * DbValueConverter, executes it, and turns any rows into objects through the two Compile helpers.
 * Save, Publish, Cancel and Delete also pass Db's current transaction, so their changes commit or
 * roll back with it; the readers pass the connection only. No method opens or closes the
 * connection itself, so Db must supply one that is already open.
 */
using System;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments;
using It.Garvanex.Helper.Dao.Sql;
using It.Garvanex.Db.Model.Domain.Dao;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm
{
    /// <summary>
    /// Serves both IAdmTrnRecordDao and IResourceDocuments from one set of procedures, so callers
    /// may reach the same instance through either interface. Each call creates its own command and
    /// keeps no state between calls.
    /// </summary>
    public class AdmTrnRecordDaoSp : BaseDaoSp, IAdmTrnRecordDao, IResourceDocuments
    {
        #region Construct
        /// <summary>
        /// Either connection source is handed to BaseDaoSp, which exposes it as Db; every method
        /// below takes its connection, and for writes its transaction, from there.
        /// </summary>
        public AdmTrnRecordDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db) : base(db) { }

        public AdmTrnRecordDaoSp(IConnectionReaper db) : base(db) { }
        #endregion Construct

        #region Record
        /// <summary>
        /// Looks a record up by its id together with its resource id, so demo.Resource must be set;
        /// a null Resource throws before the procedure runs.
        /// </summary>
        public Record Load(Record demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Record_VIS", this.Db.getConnection());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id", SqlDbType.Decimal);
            cmd.Parameters.Add("@id_resource", SqlDbType.Decimal);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);

            // Stays null when the procedure returns no row, so callers must check for null instead
            // of expecting an exception.
            Record record = null;
            using SqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                // Compile from reader
                record = CompileRecordFromReader(reader, false);
            }

            // Reader Close
            reader.Close();

            return record;
        }

        /// <summary>
        /// Inserts or updates one record and writes the id the procedure returns back into demo,
        /// then returns that same instance rather than a copy.
        /// </summary>
        public Record Save(Record demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Record_REG", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;
            // InputOutput lets the same parameter carry the caller's id in and the stored id out;
            // for example, a null demo.Id goes in and, if the procedure sets @id to 42, demo.Id
            // becomes 42 after the call.
            SqlParameter idParam = cmd.Parameters.Add("@id", SqlDbType.Decimal);
            idParam.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@id_author", SqlDbType.Decimal);
            cmd.Parameters.Add("@id_resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@type", SqlDbType.Int);
            cmd.Parameters.Add("@status", SqlDbType.Int);
            cmd.Parameters.Add("@notes", SqlDbType.NVarChar);
            cmd.Parameters.Add("@notes_cancellation", SqlDbType.NVarChar);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            // Author is converted with the non-nullable helper, so demo.Author must be set and
            // hold an id; Resource id may be null.
            cmd.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
            cmd.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            // The Type and Status enums are sent as their underlying int values, so renumbering
            // those enums changes what is stored.
            cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)demo.Type);
            cmd.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);
            cmd.Parameters["@notes"].Value = DbValueConverter.getDbValueFromString(demo.Notes);
            cmd.Parameters["@notes_cancellation"].Value = DbValueConverter.getDbValueFromString(demo.NotesCancellation);

            // Execute
            cmd.ExecuteNonQuery();
            // The unboxing cast works while @id comes back as a decimal; a database null left in
            // @id would fail the cast with an exception.
            demo.Id = (decimal?)cmd.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Sends only the id and the new Status, so the rest of demo is neither saved nor reloaded;
        /// the caller sets Status to the value to store before calling.
        /// </summary>
        public Record Publish(Record demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Publish_UPD", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id", SqlDbType.Decimal);
            cmd.Parameters.Add("@status", SqlDbType.Int);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);

            // Execute
            cmd.ExecuteNonQuery();
            demo.Id = (decimal?)cmd.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Same pattern as Publish, but also stores the cancellation notes; Notes and the other
        /// fields are left to the procedure.
        /// </summary>
        public Record Cancel(Record demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Cancel_UPD", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id", SqlDbType.Decimal);
            cmd.Parameters.Add("@status", SqlDbType.Int);
            cmd.Parameters.Add("@notes_cancellation", SqlDbType.NVarChar);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);
            cmd.Parameters["@notes_cancellation"].Value = DbValueConverter.getDbValueFromString(demo.NotesCancellation);

            // Execute
            cmd.ExecuteNonQuery();
            demo.Id = (decimal?)cmd.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Returns whatever row count ExecuteNonQuery reports for the procedure; demo.Id is
        /// assigned unconverted, so it must hold a value.
        /// </summary>
        public int Delete(Record demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Record_DEL", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@id", SqlDbType.Decimal);
            cmd.Parameters["@id"].Value = demo.Id;

            // Execute
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Restituisce i gruppi dei documenti di primo livello, i compresi
        /// quelli senza padre, associati al record.
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<Group> AttachmentGroups(Record demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Attachment_Group_ByRecordId_LIST", this.Db.getConnection());

            // This overload asks for the top-level groups of the record: its id goes in as
            // @id_measure and @att_type is sent as database null.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id_measure", SqlDbType.Decimal);
            cmd.Parameters.Add("@att_type", SqlDbType.Int);
            cmd.Parameters["@id_measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@att_type"].Value = DBNull.Value;

            using SqlDataReader reader = cmd.ExecuteReader();
            List<Group> attachmentGroups = new List<Group>();
            while (reader.Read())
            {
                Group attachmentGroup = CompileGroupFromReader(reader, false);
                // Overwrites the father read from the row with the record id, so every returned
                // group points back at the record it was asked for.
                attachmentGroup.Father = demo.Id;
                attachmentGroups.Add(attachmentGroup);
            }
            reader.Close();

            return attachmentGroups;
        }

        /// <summary>
        /// Restituisce i gruppi dei documenti figli del gruppo passato.
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<Group> AttachmentGroups(Group demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Attachment_Group_ByRecordId_LIST", this.Db.getConnection());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id_measure", SqlDbType.Decimal);
            cmd.Parameters.Add("@att_type", SqlDbType.Int);
            // The child lookup reuses the same procedure with the parent group's Father as
            // @id_measure and its Type as @att_type, so a group built by CompileGroupFromReader
            // needs Type set before being passed here.
            cmd.Parameters["@id_measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Father);
            cmd.Parameters["@att_type"].Value = DbValueConverter.getDbValueFromInt(demo.Type);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<Group> attachmentGroups = new List<Group>();
            while (reader.Read())
            {
                Group attachmentGroup = CompileGroupFromReader(reader, false);
                // Children inherit the parent's Father, so each returned group points at the same
                // record as the group passed in.
                attachmentGroup.Father = demo.Father;
                attachmentGroups.Add(attachmentGroup);
            }
            reader.Close();

            return attachmentGroups;
        }

        /// <summary>
        /// Controlla se il documento è collegato al record.
        /// Poichè il secondo parametro di ricerca è la risorsa è possibile
        /// scegliere se verificare che il documento è associato al record del
        /// risorsa o al record del responsabile della risorsa.
        /// </summary>
        /// <param name="docid"></param>
        /// <param name="resourceid"></param>
        /// <returns></returns>
        public bool IsDocumentInResource(decimal docid, decimal resourceid)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Document_In_Resource_VIS", this.Db.getConnection());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@docid", SqlDbType.Decimal);
            cmd.Parameters.Add("@resourceid", SqlDbType.Decimal);
            cmd.Parameters["@docid"].Value = docid;
            cmd.Parameters["@resourceid"].Value = resourceid;

            using SqlDataReader reader = cmd.ExecuteReader();
            bool res = false;
            // Only the presence of a first row matters; its columns are never read, so any
            // returned row gives true and an empty result gives false.
            if (reader.Read())
            {
                res = true;
            }
            // Reader Close
            reader.Close();
            return res;
        }
        #endregion Record

        #region Helper
        /// <summary>
        /// Compiles Lite Record from Reader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public Record CompileRecordFromReader(SqlDataReader reader, bool bo)
        {
            // Maps one row to a Record; Author and Resource are new objects holding only their
            // ids, so names and other fields of those objects stay unset.
            Record record = new Record();
            record.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");

            record.Author = new User();
            record.Author.Id = DbValueConverter.getDbValueToDecimal(reader, "author");

            record.Resource = new Resource();
            record.Resource.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "resource");

            // Integer columns are cast straight to the enums without range checks, so an unknown
            // number becomes an undefined enum value rather than an error.
            record.Type = (RcdType)DbValueConverter.getDbValueToInt(reader, "type");
            record.Status = (RcdStatus)DbValueConverter.getDbValueToInt(reader, "status");
            record.Notes = DbValueConverter.getDbValueToString(reader, "notes");
            record.NotesCancellation = DbValueConverter.getDbValueToString(reader, "notes_cancellation");
            record.Created = DbValueConverter.getDbValueToDateTimeNullable(reader, "created");
            record.Modified = DbValueConverter.getDbValueToDateTimeNullable(reader, "modified");

            return record;
        }

        /// <summary>
        /// Compiles Lite Group from Reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public Group CompileGroupFromReader(SqlDataReader reader, bool bo)
        {
            // Maps one row to a Group with ids, father type, group type and status; the "type"
            // column fills GroupType, not Type.
            Group attachmentGroup = new Group();
            attachmentGroup.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");
            attachmentGroup.Father = DbValueConverter.getDbValueToDecimalNullable(reader, "father");
            attachmentGroup.FatherType = (FthTypes)DbValueConverter.getDbValueToInt(reader, "father_type");
            attachmentGroup.GroupType = (AttachmentType)DbValueConverter.getDbValueToInt(reader, "type");
            // The status column is cast to the AttachmentStatus enum from the view model
            // namespace, fully qualified here.
            attachmentGroup.Status = (It.Garvanex.Db.Model.View.Attachments.AttachmentStatus)DbValueConverter.getDbValueToInt(reader, "status");

            return attachmentGroup;
        }
        #endregion Helper
    }
}
