using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;
using System;
using System.Collections.Generic;
using System.Linq;
using It.Garvanex.Db.Model.Domain.Dao;
using System.Data.SqlClient;
using It.Garvanex.Helper.Dao.Sql;
using System.Data;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Dao StoredProcedure Administrative Measures
    /// </summary>
    public class AdmMsrDaoSp: BaseDaoSp, It.Garvanex.Db.Model.Domain.Dao.IAttachmentsDao, IAdmMsrDao, It.Garvanex.Db.Documentale.Model.Domain.Dao.Auth.IResourceDocuments {

        #region Exceptions constants

        /// <summary>
        /// These messages are thrown by the interface methods when an argument is not this module's
        /// concrete Group, Attachment or File.
        /// </summary>
        private const string GROUP_CAST_EXCEPTION_MSG = "this dao pretend to use and instance of It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.Model";
        private const string ATTACHMENT_CAST_EXCEPTION_MSG = "this dao pretend to use and instance of It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.Attachment";
        private const string FILE_CAST_EXCEPTION_MSG = "this dao pretend to use and instance of It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments.File";

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors hand the connection source to BaseDaoSp, which supplies Db for every
        /// command.
        /// </summary>
        public AdmMsrDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        {
        }
        public AdmMsrDaoSp(IConnectionReaper db)
            : base(db) {
        }

        #endregion

        #region Load

        /// <summary>
        /// Method executes stored procdeure for loading measure by id
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <returns>instance Measure</returns>
        public Measure Load(Measure demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_VIS", this.Db.getConnection());
            // Every command in this class runs as a stored procedure, so parameters are matched by
            // name and the order of Parameters.Add calls does not matter.
            command.CommandType = CommandType.StoredProcedure;

            // Bind parameters
            command.Parameters.Add("@id", SqlDbType.Decimal);
            command.Parameters.Add("@id_resource", SqlDbType.Decimal);

            // Both the measure id and the resource id are sent, so a measure is found only
            // together with the resource passed in demo.Resource. demo.Resource must not be null.
            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            command.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            // Stays null when the procedure returns no row. Callers must treat null as "not found
            // or not visible for this resource".
            Measure measure = null;
            if (reader.Read())
            {
                // CompileMeasureFromReader always builds new Owner and Type objects, so their Name
                // can be set straight away. The owner_name and type_name columns are read only
                // after this procedure and the two FindByText procedures; the other list
                // procedures leave these names unset.
                measure = CompileMeasureFromReader(reader, false);
                measure.Owner.Name = DbValueConverter.getDbValueToString(reader, "owner_name");
                measure.Type.Name = DbValueConverter.getDbValueToString(reader, "type_name");
            }
            // Close data reader
            reader.Close();
            return measure;
        }

        /// <summary>
        /// Method laods from DB measure, all of its attachment and files
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <returns>instance Measure</returns>
        public Measure LoadAll(Measure demo)
        {
            // Load returns a new instance built from the row, so the caller's object is not
            // filled. The caller must use the return value, which is null when nothing was found.
            demo = Load(demo);
            if (demo == null)
                return demo;
            // AttachmentGroups stores the list on demo.AttachmentGroups and points each group's
            // Measure back to demo. The loop below walks that stored list.
            AttachmentGroups(demo);
            // Loads attachments and files for each AttachmentGroup
            foreach (Group grp in demo.AttachmentGroups)
            {
                // Loads attachment for group
                grp.GroupAttachments = Attachments(grp);
                // Loads files for each attachment
                foreach (Attachment att in grp.GroupAttachments)
                    att.AttachmentFiles = AttachmentFiles(att);
            }

            return demo;
        }


        /// <summary>
        /// Method laods from DB attachment group, all of its attachments and files
        /// </summary>
        /// <param name="demo">instance of Group object</param>
        /// <returns>instance Group</returns>
        public Group LoadAll(Group demo) {
            // The group loaded here carries a Measure holding only the id read from the row. The
            // status of demo.Measure is used for the lookup but is not copied over.
            demo = Load(demo);
            if (demo == null)
                return demo;

            // Loads attachment for group
            demo.GroupAttachments = Attachments(demo);
            // Loads files for each attachment
            foreach (Attachment att in demo.GroupAttachments)
                AttachmentFiles(att);
            return demo;
        }




        /// <summary>
        /// Method executes stored procdeure for loading attachment group by id
        /// </summary>
        /// <param name="demo">instance of Group object</param>
        /// <returns>instance Group</returns>
        public Group Load(Group demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_Group_VIS", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            // Bind parameters
            command.Parameters.Add("@id_measure", SqlDbType.Decimal);
            command.Parameters.Add("@status_measure", SqlDbType.Int);
            command.Parameters.Add("@id_group", SqlDbType.Decimal);
            command.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            command.Parameters["@id_measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Measure.Id);
            // demo.Measure must be set. Its status is sent as the enum's integer value together
            // with its id, so the same group id can give no row if the measure status does not
            // match.
            command.Parameters["@status_measure"].Value = DbValueConverter.getDbValueFromInt((int)demo.Measure.Status);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            Group group = null;
            if (reader.Read())
            {
                // Only the first row is used. If the procedure returns more than one row, the rest
                // are ignored.
                group = CompileGroupFromReader(reader, false);
            }
            // Close data reader
            reader.Close();
            return group;
        }

        /// <summary>
        /// Method executes stored procdeure for loading attachment by id
        /// </summary>
        /// <param name="demo">instance of Attachment object</param>
        /// <returns>instance Attachment</returns>
        public Attachment Load(Attachment demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_VIS", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            // Bind parameters
            command.Parameters.Add("@id_group", SqlDbType.Decimal);
            command.Parameters.Add("@id_att", SqlDbType.Decimal);

            // demo.Group must be set. The attachment is looked up by group id and attachment id
            // together.
            command.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Group.Id);
            command.Parameters["@id_att"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            Attachment attachment = null;
            if (reader.Read())
            {
                attachment = CompileAttachmentFromReader(reader, false);
            }
            // Close data reader
            reader.Close();
            return attachment;
        }

        /// <summary>
        /// Method laods from DB attachment and all of its files
        /// </summary>
        /// <param name="demo">instance of Attachment object</param>
        /// <returns>instance Attachment</returns>
        public Attachment LoadAll(Attachment demo)
        {
            // Load returns a new Attachment whose Group holds only the id read from the row. The
            // files are then stored on that new instance.
            demo = Load(demo);
            if (demo == null)
                return demo;

            // Loads the attachment's files
            AttachmentFiles(demo);
            return demo;
        }

        /// <summary>
        /// Method executes stored procdeure for loading file by id and parents
        /// </summary>
        /// <param name="group">instance of Group object, parent of the file's attachment</param>
        /// <param name="fil">instance of File object</param>
        /// <returns>instance File</returns>
        public File Load(Group group, File fil)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_File_ByParent_VIS", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            // Bind parameters
            command.Parameters.Add("@id_measure", SqlDbType.Decimal);
            command.Parameters.Add("@id_group", SqlDbType.Decimal);
            command.Parameters.Add("@id_att", SqlDbType.Decimal);
            command.Parameters.Add("@id_file", SqlDbType.Decimal);
            command.Parameters.Add("@status_file", SqlDbType.Int);
            command.Parameters.Add("@status_att", SqlDbType.Int);
            command.Parameters.Add("@status_group", SqlDbType.Int);
            command.Parameters.Add("@status_measure", SqlDbType.Int);

            // group.Measure and fil.Attachment must both be set. The file is found only when all
            // four ids and all four statuses below match what the procedure checks.
            command.Parameters["@id_measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.Measure.Id);
            command.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(group.Id);
            command.Parameters["@id_att"].Value = DbValueConverter.getDbValueFromDecimalNullable(fil.Attachment.Id);
            command.Parameters["@id_file"].Value = DbValueConverter.getDbValueFromDecimalNullable(fil.Id);
            // Each status is an enum cast to its integer value, so the stored numbers follow the
            // enum definitions. Renumbering an enum changes what is sent.
            command.Parameters["@status_measure"].Value = DbValueConverter.getDbValueFromInt((int)group.Measure.Status);
            command.Parameters["@status_group"].Value = DbValueConverter.getDbValueFromInt((int)group.Status);
            command.Parameters["@status_att"].Value = DbValueConverter.getDbValueFromInt((int)fil.Attachment.Status);
            command.Parameters["@status_file"].Value = DbValueConverter.getDbValueFromInt((int)fil.Status);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            File file = null;
            if (reader.Read())
            {
                file = CompileFileFromReader(reader, false);
            }
            // Close data reader
            reader.Close();
            return file;
        }

        #endregion

        #region Measure

        /// <summary>
        /// Method executes stored procdeure for filtered list measures
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <returns>measures list match filters</returns>
        public List<Measure> Find(Measure demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_author", SqlDbType.Decimal);
            command.Parameters.Add("@id_resource", SqlDbType.Decimal);
            command.Parameters.Add("@id_owner", SqlDbType.Decimal);
            command.Parameters.Add("@id_type", SqlDbType.Decimal);
            command.Parameters.Add("@reference", SqlDbType.NVarChar);
            command.Parameters.Add("@object", SqlDbType.NVarChar);
            command.Parameters.Add("@responsible", SqlDbType.NVarChar);
            command.Parameters.Add("@outgoings", SqlDbType.Decimal);
            command.Parameters.Add("@model", SqlDbType.Int);
            command.Parameters.Add("@status", SqlDbType.Int);
            command.Parameters.Add("@emission", SqlDbType.DateTime);

            // demo.Author must not be null. Its id goes through the non-nullable converter, which
            // sends 0 as a database null, like the nullable ids below.
            command.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
            command.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            command.Parameters["@id_owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Owner.Id);
            command.Parameters["@id_type"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Type.Id);
            command.Parameters["@reference"].Value = DbValueConverter.getDbValueFromString(demo.Reference);
            command.Parameters["@object"].Value = DbValueConverter.getDbValueFromString(demo.Object);
            command.Parameters["@responsible"].Value = DbValueConverter.getDbValueFromString(demo.Responsible);
            command.Parameters["@outgoings"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Outgoings);
            // Status and model are sent as their integer values; at NotSet (0) getDbValueFromInt
            // sends a database null.
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);
            command.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int)demo.Model);
            command.Parameters["@emission"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Emission);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            List<Measure> measures = new List<Measure>();
            while (reader.Read())
            {
                Measure td = CompileMeasureFromReader(reader, false);
                measures.Add(td);
            }
            // Close data reader
            reader.Close();
            return measures;
        }

        /// <summary>
        /// Method executes stored procdeure for filtered list measures
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <returns>measures list match filters</returns>
        public List<Measure> Find(Measure demo, string commaseparatedstatus)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_ByCommaSeparatedStatus_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_author", SqlDbType.Decimal);
            command.Parameters.Add("@id_resource", SqlDbType.Decimal);
            command.Parameters.Add("@id_owner", SqlDbType.Decimal);
            command.Parameters.Add("@id_type", SqlDbType.Decimal);
            command.Parameters.Add("@model", SqlDbType.Int);
            command.Parameters.Add("@reference", SqlDbType.NVarChar);
            command.Parameters.Add("@object", SqlDbType.NVarChar);
            command.Parameters.Add("@responsible", SqlDbType.NVarChar);
            command.Parameters.Add("@outgoings", SqlDbType.Decimal);
            // Unlike the Find overload above, status here is a string, for example "1,2,5". It is
            // passed as-is and split by the procedure.
            command.Parameters.Add("@status", SqlDbType.NVarChar);
            command.Parameters.Add("@emission", SqlDbType.DateTime);

            command.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
            command.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            command.Parameters["@id_owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Owner.Id);
            command.Parameters["@id_type"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Type.Id);
            command.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int)demo.Model);
            command.Parameters["@reference"].Value = DbValueConverter.getDbValueFromString(demo.Reference);
            command.Parameters["@object"].Value = DbValueConverter.getDbValueFromString(demo.Object);
            command.Parameters["@responsible"].Value = DbValueConverter.getDbValueFromString(demo.Responsible);
            command.Parameters["@outgoings"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Outgoings);
            // The text in commaseparatedstatus is not checked here. Its format must match what the
            // procedure expects.
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            command.Parameters["@emission"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Emission);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            List<Measure> measures = new List<Measure>();
            while (reader.Read())
            {
                Measure td = CompileMeasureFromReader(reader, false);
                measures.Add(td);
            }
            // Close data reader
            reader.Close();
            return measures;
        }

        /// <summary>
        /// Method executes stored procdeure for filtered list by Text measures
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <returns>measures list match filters</returns>
        public List<Measure> FindByText(Measure demo, string commaseparatedstatus, string commaseparatedtype)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_byText_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_author", SqlDbType.Decimal);
            command.Parameters.Add("@id_resource", SqlDbType.Decimal);
            command.Parameters.Add("@id_owner", SqlDbType.Decimal);
            command.Parameters.Add("@model", SqlDbType.Int);
            command.Parameters.Add("@area", SqlDbType.Int);
            command.Parameters.Add("@reference", SqlDbType.NVarChar);
            command.Parameters.Add("@object", SqlDbType.NVarChar);
            command.Parameters.Add("@responsible", SqlDbType.NVarChar);
            command.Parameters.Add("@outgoings", SqlDbType.Decimal);
            command.Parameters.Add("@status", SqlDbType.NVarChar);
            // Types are also passed as one comma-separated string. This overload filters on area
            // and type list instead of a single type id.
            command.Parameters.Add("@type", SqlDbType.NVarChar);
            command.Parameters.Add("@emission", SqlDbType.DateTime);

            command.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
            command.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            command.Parameters["@id_owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Owner.Id);
            command.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int)demo.Model);
            command.Parameters["@area"].Value = DbValueConverter.getDbValueFromInt((int)demo.Area);
            command.Parameters["@reference"].Value = DbValueConverter.getDbValueFromString(demo.Reference);
            command.Parameters["@object"].Value = DbValueConverter.getDbValueFromString(demo.Object);
            command.Parameters["@responsible"].Value = DbValueConverter.getDbValueFromString(demo.Responsible);
            command.Parameters["@outgoings"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Outgoings);
            command.Parameters["@emission"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Emission);
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            command.Parameters["@type"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            List<Measure> measures = new List<Measure>();
            while (reader.Read())
            {
                Measure td = CompileMeasureFromReader(reader, false);
                // This procedure also returns owner_name and type_name, which are copied onto the
                // objects built by CompileMeasureFromReader.
                td.Owner.Name = DbValueConverter.getDbValueToString(reader, "owner_name");
                td.Type.Name = DbValueConverter.getDbValueToString(reader, "type_name");
                measures.Add(td);
            }
            // Close data reader
            reader.Close();
            return measures;
        }

        /// <summary>
        /// Method executes stored procdeure for filtered list measures
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <param name="p">instance of preferences</param>
        /// <returns>measures list match filters</returns>
        public List<Measure> FindByText(Measure demo, Preference p, string commaseparatedstatus, string commaseparatedtype)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_withWindow_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_author", SqlDbType.Decimal);
            command.Parameters.Add("@id_resource", SqlDbType.Decimal);
            command.Parameters.Add("@id_owner", SqlDbType.Decimal);
            command.Parameters.Add("@model", SqlDbType.Int);
            command.Parameters.Add("@area", SqlDbType.Int);
            command.Parameters.Add("@reference", SqlDbType.NVarChar);
            command.Parameters.Add("@object", SqlDbType.NVarChar);
            command.Parameters.Add("@responsible", SqlDbType.NVarChar);
            command.Parameters.Add("@outgoings", SqlDbType.Decimal);
            command.Parameters.Add("@status", SqlDbType.NVarChar);
            command.Parameters.Add("@type", SqlDbType.NVarChar);
            // The publication window replaces the emission filter used by the other searches. Both
            // ends come from the Preference and may be null.
            command.Parameters.Add("@pub_window_from", SqlDbType.DateTime);
            command.Parameters.Add("@pub_window_to", SqlDbType.DateTime);

            command.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
            command.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            command.Parameters["@id_owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Owner.Id);
            command.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int)demo.Model);
            command.Parameters["@area"].Value = DbValueConverter.getDbValueFromInt((int)demo.Area);
            command.Parameters["@reference"].Value = DbValueConverter.getDbValueFromString(demo.Reference);
            command.Parameters["@object"].Value = DbValueConverter.getDbValueFromString(demo.Object);
            command.Parameters["@responsible"].Value = DbValueConverter.getDbValueFromString(demo.Responsible);
            command.Parameters["@outgoings"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Outgoings);
            // A null end of the window is sent as a database null through the nullable converter.
            command.Parameters["@pub_window_from"].Value = DbValueConverter.getDbValueFromDateTimeNullable(p.WindowPublicationFrom);
            command.Parameters["@pub_window_to"].Value = DbValueConverter.getDbValueFromDateTimeNullable(p.WindowPublicationTo);
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            command.Parameters["@type"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            List<Measure> measures = new List<Measure>();
            while (reader.Read())
            {
                Measure td = CompileMeasureFromReader(reader, false);
                td.Owner.Name = DbValueConverter.getDbValueToString(reader, "owner_name");
                td.Type.Name = DbValueConverter.getDbValueToString(reader, "type_name");
                measures.Add(td);
            }
            // Close data reader
            reader.Close();
            return measures;
        }

        #endregion

        #region Measure attachment group


        #region lists

        /// <summary>
        /// Method executes stored procdeure for filtered list attachment group of Measures
        /// </summary>
        /// <param name="demo">instance of Measure object, parent of attachment group</param>
        /// <returns>attachment group list match filters</returns>
        public List<Group> AttachmentGroups(Measure demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_Group_ByMeasureId_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_measure", SqlDbType.Decimal);
            command.Parameters.Add("@att_type", SqlDbType.Int);

            command.Parameters["@id_measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            // A database null is sent for @att_type, so this overload does not pass a type filter
            // and lists the groups of the measure regardless of type.
            command.Parameters["@att_type"].Value = System.DBNull.Value;

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            // Any groups already on demo are replaced, not merged.
            demo.AttachmentGroups = new List<Group>();
            while (reader.Read())
            {
                Group td = CompileGroupFromReader(reader, false);
                // Each group points back to the caller's measure instance instead of the id-only
                // Measure built by the reader.
                td.Measure = demo;
                demo.AttachmentGroups.Add(td);
            }
            // Close data reader
            reader.Close();
            // The same list instance stored on demo is returned.
            return demo.AttachmentGroups;
        }

        /// <summary>
        /// Method executes stored procdeure for filtered list attachment group of Measures
        /// </summary>
        /// <param name="demo">instance of Group object, holding parent measure and attachment type</param>
        /// <returns>attachment group list match filters</returns>
        public List<Group> AttachmentGroups(Group demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_Group_ByMeasureId_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_measure", SqlDbType.Decimal);
            command.Parameters.Add("@att_type", SqlDbType.Int);

            command.Parameters["@id_measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Measure.Id);
            // demo.Type is passed without an enum cast. The groups returned are not stored on
            // demo.Measure, unlike the Measure overload.
            command.Parameters["@att_type"].Value = DbValueConverter.getDbValueFromInt(demo.Type);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            List<Group> groups = new List<Group>();
            while (reader.Read())
            {
                Group td = CompileGroupFromReader(reader, false);
                // The groups share the caller's Measure instance.
                td.Measure = demo.Measure;
                groups.Add(td);
            }
            // Close data reader
            reader.Close();
            return groups;
        }

        /// <summary>
        /// Method executes stored procdeure for filtered list attachment of GroupAttachments
        /// </summary>
        /// <param name="grp">instance of Group object, parent of attachments</param>
        /// <returns>attachment attachments list match filters</returns>
        public List<Attachment> Attachments(Group grp)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_ByGroupId_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_group", SqlDbType.Decimal);

            command.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(grp.Id);

            // Execute Command       
            using SqlDataReader reader = command.ExecuteReader();
            // Any attachments already on grp are replaced by the rows just read.
            grp.GroupAttachments = new List<Attachment>();
            while (reader.Read())
            {
                Attachment td = CompileAttachmentFromReader(reader, false);
                td.Group = grp;
                grp.GroupAttachments.Add(td);
            }
            // Close data reader
            reader.Close();
            return grp.GroupAttachments;
        }

        /// <summary>
        /// Method executes stored procdeure for filtered list attachment of GroupAttachments
        /// </summary>
        /// <param name="att">instance of Attachment object, whose group is parent of the attachments</param>
        /// <returns>attachment attachments list match filters</returns>
        public List<Attachment> Attachments(Attachment att)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_ByGroupId_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_group", SqlDbType.Decimal);

            // att.Group must be set. This lists the attachments of att's group, att itself
            // included, and leaves att.Group.GroupAttachments untouched.
            command.Parameters["@id_group"].Value = DbValueConverter.getDbValueFromDecimalNullable(att.Group.Id);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            // A fresh list is built, so the caller's group is not changed.
            List<Attachment> attachments = new List<Attachment>();
            while (reader.Read())
            {
                Attachment td = CompileAttachmentFromReader(reader, false);
                // Every attachment shares the caller's Group instance.
                td.Group = att.Group;
                attachments.Add(td);
            }
            // Close data reader
            reader.Close();
            return attachments;
        }


        #endregion

        #region attachment files

        /// <summary>
        /// Method executes stored procdeure for filtered list attachment file of attachments
        /// </summary>
        /// <param name="demo">instance of Attachment object, parent of files</param>
        /// <returns>attachment files list match filters</returns>
        public List<File> AttachmentFiles(Attachment demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_File_ByAttId_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@id_att", SqlDbType.Decimal);

            // Files are listed by attachment id only, so a null demo.Id sends a database null.
            command.Parameters["@id_att"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            // Existing files on demo are replaced. Each file's Attachment holds only the id from
            // the row.
            demo.AttachmentFiles = new List<File>();
            while (reader.Read())
            {
                File td = CompileFileFromReader(reader, false);
                demo.AttachmentFiles.Add(td);
            }
            // Close data reader
            reader.Close();
            return demo.AttachmentFiles;
        }

        #endregion


        #endregion

        #region Save

        /// <summary>
        /// Method executes Stored Procedure for creating or updating Measure
        /// </summary>
        /// <param name="demo">instance of Measure</param>
        /// <returns>returns instance of Measure</returns>
        public Measure Save(Measure demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_REG", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            SqlParameter paramRetVal = command.Parameters.Add("@id", SqlDbType.Decimal);
            // InputOutput lets one procedure both insert and update. A null Id is sent as a
            // database null, and the id the procedure returns is read back after execution.
            paramRetVal.Direction = ParameterDirection.InputOutput;

            command.Parameters.Add("@id_author", SqlDbType.Decimal);
            command.Parameters.Add("@id_resource", SqlDbType.Decimal);
            command.Parameters.Add("@id_owner", SqlDbType.Decimal);
            command.Parameters.Add("@id_type", SqlDbType.Decimal);
            command.Parameters.Add("@model", SqlDbType.Int);
            command.Parameters.Add("@area", SqlDbType.Int);
            command.Parameters.Add("@status", SqlDbType.Int);
            command.Parameters.Add("@reference", SqlDbType.NVarChar);
            command.Parameters.Add("@object", SqlDbType.NVarChar);
            command.Parameters.Add("@responsible", SqlDbType.NVarChar);
            command.Parameters.Add("@notes", SqlDbType.NVarChar);
            command.Parameters.Add("@notes_cancellation", SqlDbType.NVarChar);
            command.Parameters.Add("@outgoings", SqlDbType.Decimal);
            command.Parameters.Add("@emission", SqlDbType.DateTime);

            // A null Id is sent as a database null through the nullable converter.
            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            command.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
            command.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            command.Parameters["@id_owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Owner.Id);
            command.Parameters["@id_type"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Type.Id);
            command.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int)demo.Model);
            command.Parameters["@area"].Value = DbValueConverter.getDbValueFromInt((int)demo.Area);
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);
            command.Parameters["@reference"].Value = DbValueConverter.getDbValueFromString(demo.Reference);
            command.Parameters["@object"].Value = DbValueConverter.getDbValueFromString(demo.Object);
            command.Parameters["@responsible"].Value = DbValueConverter.getDbValueFromString(demo.Responsible);
            command.Parameters["@notes"].Value = DbValueConverter.getDbValueFromString(demo.Notes);
            command.Parameters["@notes_cancellation"].Value = DbValueConverter.getDbValueFromString(demo.NotesCancellation);
            command.Parameters["@outgoings"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Outgoings);
            command.Parameters["@emission"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Emission);

            // Execute Command
            command.ExecuteNonQuery();

            // Recover parameters back
            demo.Id = (decimal?)command.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Method executes Stored Procedure for publishing Measure
        /// </summary>
        /// <param name="demo">instance of Measure</param>
        /// <returns>returns instance of Measure</returns>
        public Measure Publish(Measure demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Publish_UPD", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            command.Parameters.Add("@id", SqlDbType.Decimal);
            command.Parameters.Add("@status", SqlDbType.Int);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            // The status in demo is written as the new status, so the caller sets the published
            // status before calling.
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);

            // Execute Command
            command.ExecuteNonQuery();

            // Recover parameters back
            demo.Id = (decimal?)command.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Method executes Stored Procedure for cancelling Measure
        /// </summary>
        /// <param name="demo">instance of Measure</param>
        /// <returns>returns instance of Measure</returns>
        public Measure Cancel(Measure demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Cancel_UPD", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            command.Parameters.Add("@id", SqlDbType.Decimal);
            command.Parameters.Add("@status", SqlDbType.Int);
            command.Parameters.Add("@notes_cancellation", SqlDbType.NVarChar);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            // The caller sets the cancelled status and the cancellation notes before calling. Both
            // are written in one call.
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);
            command.Parameters["@notes_cancellation"].Value = DbValueConverter.getDbValueFromString(demo.NotesCancellation);

            // Execute Command
            command.ExecuteNonQuery();

            // Recover parameters back
            demo.Id = (decimal?)command.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Method executes Stored Procedure for creating or updating attachments Group
        /// </summary>
        /// <param name="demo">instance of Group</param>
        /// <returns>returns instance of Group</returns>
        public Group Save(Group demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_Group_REG", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            SqlParameter paramRetVal = command.Parameters.Add("@id", SqlDbType.Decimal);
            paramRetVal.Direction = ParameterDirection.InputOutput;

            // The parent measure id and type come from demo. demo.Measure must be set.
            command.Parameters.Add("@measure", SqlDbType.Decimal);
            command.Parameters.Add("@type", SqlDbType.Int);
            command.Parameters.Add("@status", SqlDbType.Int);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            command.Parameters["@measure"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Measure.Id);
            // Type is GroupType as an Int32; on reads, the type column is loaded into GroupType.
            command.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt(demo.Type);
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);

            // Execute Command
            command.ExecuteNonQuery();

            // Recover parameters back
            demo.Id = (decimal?)command.Parameters["@id"].Value;

            return demo;
        }


        /// <summary>
        /// Method executes Stored Procedure for creating or updating attachment
        /// </summary>
        /// <param name="demo">instance of Attachment</param>
        /// <returns>returns instance of Attachment</returns>
        public Attachment Save(Attachment demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_REG", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            SqlParameter paramRetVal = command.Parameters.Add("@id", SqlDbType.Decimal);
            paramRetVal.Direction = ParameterDirection.InputOutput;

            // demo.Group must be set; its id ties the attachment to its group.
            command.Parameters.Add("@group", SqlDbType.Decimal);
            command.Parameters.Add("@description", SqlDbType.NVarChar);
            command.Parameters.Add("@status", SqlDbType.Int);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            command.Parameters["@group"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Group.Id);
            command.Parameters["@description"].Value = DbValueConverter.getDbValueFromString(demo.Description);
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);

            // Execute Command
            command.ExecuteNonQuery();

            // Recover parameters back
            demo.Id = (decimal?)command.Parameters["@id"].Value;

            return demo;
        }

        /// <summary>
        /// Method executes Stored Procedure for creating or updating AttachmentFile
        /// </summary>
        /// <param name="demo">instance of AttachmentFile</param>
        /// <returns>returns instance of AttachmentFile</returns>
        public File Save(File demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_File_REG", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            SqlParameter paramRetVal = command.Parameters.Add("@id", SqlDbType.Decimal);
            paramRetVal.Direction = ParameterDirection.InputOutput;

            // demo.Attachment must be set; its id ties the file to its attachment.
            command.Parameters.Add("@attachment", SqlDbType.Decimal);
            command.Parameters.Add("@source", SqlDbType.NVarChar);
            command.Parameters.Add("@status", SqlDbType.Int);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            command.Parameters["@attachment"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Attachment.Id);
            command.Parameters["@source"].Value = DbValueConverter.getDbValueFromString(demo.Source);
            command.Parameters["@status"].Value = DbValueConverter.getDbValueFromInt((int)demo.Status);

            // Execute Command
            command.ExecuteNonQuery();

            // Recover parameters back
            demo.Id = (decimal)command.Parameters["@id"].Value;

            return demo;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Method executes Stored Procedure to set delete of object
        /// </summary>
        /// <param name="demo">instance of Measure object</param>
        /// <returns>row deleted</returns>
        public int Delete(Measure demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_DEL", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            command.Parameters.Add("@id", SqlDbType.Decimal);

            // Id is assigned directly, not through DbValueConverter.
            command.Parameters["@id"].Value = demo.Id;

            // Execute Command
            return command.ExecuteNonQuery();
        }


        /// <summary>
        /// Method executes Stored Procedure to set delete of object
        /// </summary>
        /// <param name="demo">instance of Attachment object</param>
        /// <returns>row deleted</returns>
        public int Delete(Attachment demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_DEL", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            command.Parameters.Add("@id", SqlDbType.Decimal);

            command.Parameters["@id"].Value = demo.Id;

            // Execute Command
            return command.ExecuteNonQuery();
        }


        /// <summary>
        /// Method executes Stored Procedure to set delete of object
        /// </summary>
        /// <param name="demo">instance of AttachmentFile object</param>
        /// <returns>row deleted</returns>
        public int DeleteAttachmentFile(File demo)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Attachment_File_DEL", this.Db.getConnection(), this.Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            command.Parameters.Add("@id", SqlDbType.Decimal);
            // The attachment id is sent with the file id, so a file is deleted only under the
            // given attachment. demo.Attachment must be set.
            command.Parameters.Add("@attachment", SqlDbType.Decimal);

            command.Parameters["@id"].Value = demo.Id;
            command.Parameters["@attachment"].Value = demo.Attachment.Id;

            // Execute Command
            return command.ExecuteNonQuery();
        }


        #endregion

        #region Responsible


        /// <summary>
        /// Method gets responsible list for autocompletion
        /// </summary>
        /// <param name="demo">instance of Measure</param>
        /// <returns>list of responsible names</returns>
        public List<string> FindResponsible(Measure demo)
        {
            // Create SqlCommand
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Responsible_LIST", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            // Bind parameters
            command.Parameters.Add("@responsible", SqlDbType.NVarChar);
            // Notes is reused to carry the autocompletion filter text. It is not the measure's
            // notes when this is called.
            command.Parameters.Add("@filter", SqlDbType.NVarChar);

            command.Parameters["@responsible"].Value = DbValueConverter.getDbValueFromString(demo.Responsible);
            command.Parameters["@filter"].Value = DbValueConverter.getDbValueFromString(demo.Notes);

            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            List<string> list = new List<string>();
            while (reader.Read())
            {
                // Only the responsible column is read, one name per row, in the order the
                // procedure returns them.
                list.Add(DbValueConverter.getDbValueToString(reader, "responsible"));
            }
            // Close data reader
            reader.Close();
            return list;
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Method laods from DB attachment group, all of its attachments and files
        /// </summary>
        /// <param name="group">instance of Group object</param>
        /// <returns>instance Group</returns>
        public IAttachmentGroup LoadAll(IAttachmentGroup group)
        {
            // A null argument also fails the is test, so null raises InvalidCastException, not
            // ArgumentNullException.
            if (!(group is Group))
                throw new InvalidCastException(GROUP_CAST_EXCEPTION_MSG);
            return LoadAll((Group)group);
        }

        /// <summary>
        /// Method laods from DB attachment and all of its files
        /// </summary>
        /// <param name="att">instance of Attachment object</param>
        /// <returns>instance Attachment</returns>
        public IAttachment LoadAll(IAttachment att)
        {
            if (!(att is Attachment))
                throw new InvalidCastException(ATTACHMENT_CAST_EXCEPTION_MSG);
            return LoadAll((Attachment)att);
        }


        /// <summary>
        /// Both arguments must be this module's concrete types. The group supplies the measure id
        /// and statuses needed by the file lookup.
        /// </summary>
        public IAttachmentFile Load(IAttachmentGroup group, IAttachmentFile file)
        {
            if (!(group is Group))
                throw new InvalidCastException(GROUP_CAST_EXCEPTION_MSG);
            if (!(file is File))
                throw new InvalidCastException(FILE_CAST_EXCEPTION_MSG);
            return Load((Group)group, (File)file);
        }

        /// <summary>
        /// Method executes Stored Procedure for creating or updating AttachmentFile
        /// </summary>
        /// <param name="file">instance of AttachmentFile</param>
        /// <returns>returns instance of AttachmentFile</returns>
        public IAttachmentFile Save(IAttachmentFile file)
        {
            // Interface callers from other modules get InvalidCastException when they pass their
            // own file type to this DAO.
            if (!(file is File))
                throw new InvalidCastException(FILE_CAST_EXCEPTION_MSG);
            return Save((File)file);
        }

        /// <summary>
        /// Method executes Stored Procedure for creating or updating Attachment
        /// </summary>
        /// <param name="att">instance of Attachment</param>
        /// <returns>returns instance of Attachment</returns>
        public IAttachment Save(IAttachment att)
        {
            if (!(att is Attachment))
                throw new InvalidCastException(ATTACHMENT_CAST_EXCEPTION_MSG);
            return Save((Attachment)att);
        }

        /// <summary>
        /// Method executes Stored Procedure for creating or updating attachments Group
        /// </summary>
        /// <param name="group">instance of Group</param>
        /// <returns>returns instance of Group</returns>
        public IAttachmentGroup Save(IAttachmentGroup group)
        {
            if (!(group is Group))
                throw new InvalidCastException(GROUP_CAST_EXCEPTION_MSG);

            return Save((Group)group);
        }

        /// <summary>
        /// Method executes Stored Procedure to set delete of object
        /// </summary>
        /// <param name="file">instance of AttachmentFile object</param>
        /// <returns>row deleted</returns>
        public int DeleteFile(IAttachmentFile file)
        {
            // Interface callers use DeleteFile; it goes to DeleteAttachmentFile, which needs
            // file.Attachment set.
            if (!(file is File))
                throw new InvalidCastException(FILE_CAST_EXCEPTION_MSG);
            return DeleteAttachmentFile((File)file);
        }

        /// <summary>
        /// Method executes Stored Procedure to set delete of object
        /// </summary>
        /// <param name="att">instance of Attachment object</param>
        /// <returns>row deleted</returns>
        public int DeleteAttachment(IAttachment att)
        {
            if (!(att is Attachment))
                throw new InvalidCastException(ATTACHMENT_CAST_EXCEPTION_MSG);
            return Delete((Attachment)att);
        }

        /// <summary>
        /// Method executes SP checking whether a document belongs to a resource
        /// </summary>
        /// <param name="docid">document id</param>
        /// <param name="resourceid">resource id</param>
        /// <returns>true if the document is in the resource</returns>
        public bool IsDocumentInResource(decimal docid, decimal resourceid)
        {
            // Create Command
            SqlCommand command = new SqlCommand("SP_Adm_Msr_Document_In_Resource_VIS", this.Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;

            //Bind Parameters
            command.Parameters.Add("@docid", SqlDbType.Decimal);
            command.Parameters.Add("@resourceid", SqlDbType.Decimal);
            // Ids are not nullable here, so both must be known before calling.
            command.Parameters["@docid"].Value = docid;
            command.Parameters["@resourceid"].Value = resourceid;
                        
            // Execute Command
            using SqlDataReader reader = command.ExecuteReader();
            // The answer depends only on whether at least one row comes back. No column is read.
            bool read = false;
            if (reader.Read())
            {
                read = true;
            }
            // Close data reader
            reader.Close();
            return read;
        }

        /// <summary>
        /// Method compiles measure object model from SqlDataReader DB object
        /// </summary>
        /// <param name="reader">DB SqlDataReader object</param>
        /// <param name="bo">not used</param>
        /// <returns>instance of Measure object</returns>
        public Measure CompileMeasureFromReader(SqlDataReader reader, bool bo)
        {
            // Builders read the columns by name. A procedure used with them must return every
            // column read below, or the converter is handed a missing column.
            Measure measure = new Measure();

            measure.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");
            // Author uses the non-nullable converter, unlike the other references.
            measure.Author = new Intranet.Model.Domain.Auth.User() { Id = DbValueConverter.getDbValueToDecimal(reader, "author") };
            measure.Resource = new Intranet.Model.Domain.Auth.Resource() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "resource") };
            measure.Owner = new MeasureOwner() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "owner") };
            measure.Type = new MeasureType() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "type") };
            // The integers are cast to the enums with no range check. An unknown stored value
            // becomes an enum value with no name rather than an error.
            measure.Model = (MeasureModels)DbValueConverter.getDbValueToInt(reader, "model");
            measure.Area = (MeasureArea)DbValueConverter.getDbValueToInt(reader, "area");
            measure.Status = (MeasureStatus)DbValueConverter.getDbValueToInt(reader, "status");
            measure.Reference = DbValueConverter.getDbValueToString(reader, "reference");
            measure.Object = DbValueConverter.getDbValueToString(reader, "object");
            measure.Responsible = DbValueConverter.getDbValueToString(reader, "responsible");
            measure.Notes = DbValueConverter.getDbValueToString(reader, "notes");
            measure.NotesCancellation = DbValueConverter.getDbValueToString(reader, "notes_cancellation");
            measure.Outgoings = DbValueConverter.getDbValueToDecimalNullable(reader, "outgoings");
            measure.Created = DbValueConverter.getDbValueToDateTimeNullable(reader, "created");
            measure.Modified = DbValueConverter.getDbValueToDateTimeNullable(reader, "modified");
            measure.Emission = DbValueConverter.getDbValueToDateTimeNullable(reader, "emission");

            return measure;
        }

        /// <summary>
        /// Method compiles attachment group object model from SqlDataReader DB object
        /// </summary>
        /// <param name="reader">DB SqlDataReader object</param>
        /// <param name="bo">not used</param>
        /// <returns>instance of Group object</returns>
        public Group CompileGroupFromReader(SqlDataReader reader, bool bo)
        {
            Group group = new Group();

            group.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");
            // Measure holds only its id. Callers that need the parent instance overwrite it, as
            // the list methods do.
            group.Measure = new Measure() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "measure") };
            // The type column fills GroupType; Save writes Type, which is GroupType as an Int32.
            group.GroupType = (AttachmentType)DbValueConverter.getDbValueToInt(reader, "type");
            group.Status = (AttachmentStatus)DbValueConverter.getDbValueToInt(reader, "status");

            return group;
        }

        /// <summary>
        /// Method compiles attachment object model from SqlDataReader DB object
        /// </summary>
        /// <param name="reader">DB SqlDataReader object</param>
        /// <param name="bo">not used</param>
        /// <returns>instance of Attachment object</returns>
        public Attachment CompileAttachmentFromReader(SqlDataReader reader, bool bo)
        {
            Attachment attachment = new Attachment();

            attachment.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");
            // The group column is named group in the result set and holds only an id here.
            attachment.Group = new Group() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "group") };
            attachment.Description = DbValueConverter.getDbValueToString(reader, "description");
            attachment.Status = (AttachmentStatus)DbValueConverter.getDbValueToInt(reader, "status");

            return attachment;
        }

        /// <summary>
        /// Method compiles file object model from SqlDataReader DB object
        /// </summary>
        /// <param name="reader">DB SqlDataReader object</param>
        /// <param name="bo">not used</param>
        /// <returns>instance of File object</returns>
        public File CompileFileFromReader(SqlDataReader reader, bool bo)
        {
            File file = new File();

            file.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");
            file.Attachment = new Attachment() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "attachment") };
            file.Source = DbValueConverter.getDbValueToString(reader, "source");
            // Files use AttachmentStatus as attachments and groups do, so all three share one set
            // of status numbers.
            file.Status = (AttachmentStatus)DbValueConverter.getDbValueToInt(reader, "status");

            return file;
        }

        #endregion

    }
}
