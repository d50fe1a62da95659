/*
 * Maps payments to and from SQL Server stored procedures through ADO.NET, together with their
 * attachments, the files of each attachment and an employee-or-consultant detail record. Each
 * public method builds one SqlCommand on the connection held by the inherited Db and binds
 * parameters from a domain object. It then either reads rows into new objects through the private
 * Compile…FromReader helpers, or runs a write and copies output parameters back onto the object
 * passed in. Reads run on the bare connection. Writes also pass Db's current transaction, so
 * commit and rollback stay with whoever owns Db. LoadAll chains the single-record reads (payment,
 * then attachments, then files), and Update chains the saves (payment, then attachments).
 */
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Payments;
using It.Garvanex.Helper.Dao.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// The class declares no fields of its own. Each call depends only on its arguments and on the
    /// connection and transaction that the inherited Db hands out at that moment.
    /// </summary>
    public class PaymentsDaoSp : Intranet.Model.Domain.Dao.StoredProcedure.BaseDaoSp, IPaymentsDao, IResourceDocuments
    {
        #region Constructor

        /// <summary>
        /// Takes a connection manager typed on SqlConnection and SqlTransaction. The base class
        /// keeps it as Db, whose getConnection and getTransaction supply every command below.
        /// </summary>
        public PaymentsDaoSp(Db.Model.Domain.Dao.IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        { }

        /// <summary>
        /// Alternative constructor that hands an IConnectionReaper to the base class. The methods
        /// below use Db the same way whichever constructor was called.
        /// </summary>
        public PaymentsDaoSp(Db.Model.Domain.Dao.IConnectionReaper db)
            : base(db)
        { }

        #endregion Constructor

        /// <summary>
        /// Looks up one payment by Id and resource. demo only carries the keys: the result is a new
        /// Pay compiled from the first row, or null when the procedure returns no rows. Any further
        /// rows are ignored.
        /// </summary>
        public Pay Load(Pay demo)
        {
            // No transaction is passed, so this read does not enlist in the transaction that Db
            // may be holding for writes.
            SqlCommand cmd = new SqlCommand("SP_Payments_VIS", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Resource", SqlDbType.Decimal);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Id_Resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);

            using SqlDataReader reader = cmd.ExecuteReader();
            Pay obj = null;

            // Only the first row is compiled. An empty result leaves obj null, and LoadAll tests
            // for that before going further.
            if (reader.Read())
            {
                obj = CompilePayFromReader(reader, false);
            }

            // Closing the reader here frees the connection for the next command. LoadAll issues
            // more commands on the same connection right after Load returns.
            reader.Close();

            return obj;
        }

        /// <summary>
        /// Builds the full payment graph: the payment, then its attachments, then the files of each
        /// attachment. The order matters because Attachments needs the Id that Load returned, and
        /// AttachmentFile needs each attachment's Id.
        /// </summary>
        public Pay LoadAll(Pay demo)
        {
            // demo is replaced by the freshly loaded object, so the caller's instance is not
            // filled in. Callers must use the return value.
            demo = this.Load(demo);

            // A missing payment ends the chain here, and null is returned instead of an empty
            // graph.
            if (demo == null)
                return demo;

            // Attachments stores its list on demo.Attachments, which is why the loop below can
            // iterate that property rather than a return value.
            this.Attachments(demo);
            // AttachmentFile loads files only for attachments in the Inserted state. Every other
            // attachment keeps whatever Files it already had.
            foreach (PayAttachment att in demo.Attachments)
                this.AttachmentFile(att);

            return demo;
        }

        /// <summary>
        /// Loads one attachment by its Id together with the owning payment's Id and state.
        /// demo.Payment must be set, because its Id and Stato are read unconditionally. The result
        /// is the first row, or null when there is none.
        /// </summary>
        public PayAttachment Load(PayAttachment demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Attachment_VIS", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id_Pay", SqlDbType.Decimal);
            cmd.Parameters.Add("@Stato_Pay", SqlDbType.Int);
            cmd.Parameters.Add("@Id_Attachment", SqlDbType.Decimal);

            cmd.Parameters["@Id_Attachment"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Id_Pay"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Payment.Id);
            // The payment state enum is sent as its integer value, the same encoding that
            // CompilePayFromReader casts back from the Stato column.
            cmd.Parameters["@Stato_Pay"].Value = DbValueConverter.getDbValueFromInt((int)demo.Payment.Stato);

            using SqlDataReader reader = cmd.ExecuteReader();
            PayAttachment obj = null;

            if (reader.Read())
            {
                // The compiled attachment's Payment is a stub carrying only Id_Pay. Unlike the
                // Attachments overloads, this method does not swap in the caller's payment object.
                obj = CompilePayAttachmentFromReader(reader, false);
            }

            reader.Close();

            return obj;
        }

        /// <summary>
        /// Loads one attachment and then its files. Returns null if the attachment is not found.
        /// Otherwise files are fetched only when the attachment's state is Inserted.
        /// </summary>
        public PayAttachment LoadAll(PayAttachment demo)
        {
            demo = this.Load(demo);

            if (demo == null)
                return demo;

            this.AttachmentFile(demo);

            return demo;
        }

        /// <summary>
        /// Lists payments that match a filter built from demo's fields. Every row becomes a new
        /// Pay, and an empty list is returned when nothing matches.
        /// </summary>
        public List<Pay> Find(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Beneficiario", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Importo", SqlDbType.Decimal);
            cmd.Parameters.Add("@Norma_Titolo", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Responsabile_Procedimento", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Modalita_Assegnazione", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Stato", SqlDbType.Int);
            cmd.Parameters.Add("@Inserimento", SqlDbType.DateTime);

            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            cmd.Parameters["@Beneficiario"].Value = DbValueConverter.getDbValueFromString(demo.BeneficiarioPIvaCf);
            cmd.Parameters["@Importo"].Value = DbValueConverter.getDbValueFromDecimal(demo.Importo);
            cmd.Parameters["@Norma_Titolo"].Value = DbValueConverter.getDbValueFromString(demo.NormaTitolo);
            cmd.Parameters["@Responsabile_Procedimento"].Value = DbValueConverter.getDbValueFromString(demo.ResponsabileProcedimento);
            cmd.Parameters["@Modalita_Assegnazione"].Value = DbValueConverter.getDbValueFromString(demo.ModalitaAssegnazione);
            // Here @Stato takes a single state as an integer. The overload below sends a
            // comma-separated list of states as text instead.
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromInt((int)demo.Stato);
            cmd.Parameters["@Inserimento"].Value = DbValueConverter.getDbValueFromDateTime(demo.Inserimento);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<Pay> list = new List<Pay>();

            while (reader.Read())
            {
                Pay obj = CompilePayFromReader(reader, false);
                list.Add(obj);
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Same filter as Find(Pay), except that the states come from commaseparatedstatus and
        /// demo.Stato is ignored. The list is passed unparsed as one NVarChar value.
        /// </summary>
        public List<Pay> Find(Pay demo, string commaseparatedstatus)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_ByCommaSeparatedStatus_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Beneficiario", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Importo", SqlDbType.Decimal);
            cmd.Parameters.Add("@Norma_Titolo", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Responsabile_Procedimento", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Modalita_Assegnazione", SqlDbType.NVarChar);
            // @Stato is declared NVarChar in this overload, unlike the Int used by Find(Pay),
            // because it carries the whole list.
            cmd.Parameters.Add("@Stato", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Inserimento", SqlDbType.DateTime);

            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            cmd.Parameters["@Beneficiario"].Value = DbValueConverter.getDbValueFromString(demo.BeneficiarioPIvaCf);
            cmd.Parameters["@Importo"].Value = DbValueConverter.getDbValueFromDecimal(demo.Importo);
            cmd.Parameters["@Norma_Titolo"].Value = DbValueConverter.getDbValueFromString(demo.NormaTitolo);
            cmd.Parameters["@Responsabile_Procedimento"].Value = DbValueConverter.getDbValueFromString(demo.ResponsabileProcedimento);
            cmd.Parameters["@Modalita_Assegnazione"].Value = DbValueConverter.getDbValueFromString(demo.ModalitaAssegnazione);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            cmd.Parameters["@Inserimento"].Value = DbValueConverter.getDbValueFromDateTime(demo.Inserimento);


            using SqlDataReader reader = cmd.ExecuteReader();
            List<Pay> list = new List<Pay>();

            while (reader.Read())
            {
                Pay obj = CompilePayFromReader(reader, false);
                list.Add(obj);
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Free-text search over the payments of a resource, narrowed by a list of states and a
        /// list of types, each sent as one string. Only IdRisorsa and Note are read from demo.
        /// </summary>
        public List<Pay> FindByText(Pay demo, string commaseparatedstatus, string commaseparatedtype)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_byText_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Text", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Stato", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar);

            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            // demo.Note is reused as the search text, so the caller puts the query there rather
            // than an actual note.
            cmd.Parameters["@Text"].Value = DbValueConverter.getDbValueFromString(demo.Note);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<Pay> list = new List<Pay>();

            while (reader.Read())
            {
                Pay obj = CompilePayFromReader(reader, false);
                list.Add(obj);
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Searches payments by publication prefix and suffix taken from demo, within a resource
        /// and the given state and type lists. Every matching row is returned.
        /// </summary>
        public List<Pay> FindByPubblication(Pay demo, string commaseparatedstatus, string commaseparatedtype)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_byPubblication_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Prefix", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Suffix", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Stato", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar);

            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            // PubblicazionePrefisso is a nullable int and is turned into text with ToString before
            // conversion. For a null prefix, Nullable.ToString yields an empty string rather than
            // null.
            cmd.Parameters["@Prefix"].Value = DbValueConverter.getDbValueFromString(demo.PubblicazionePrefisso.ToString());
            cmd.Parameters["@Suffix"].Value = DbValueConverter.getDbValueFromString(demo.PubblicazioneSuffisso);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<Pay> list = new List<Pay>();

            // obj is declared outside the loop but receives a new Pay on every row, so the list
            // entries are distinct objects.
            Pay obj;

            while (reader.Read())
            {
                obj = CompilePayFromReader(reader, false);
                list.Add(obj);
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Binds exactly the same parameters as FindByPubblication but calls the VIS procedure.
        /// Every returned row is still compiled into the list, so callers handle zero, one or
        /// several results.
        /// </summary>
        public List<Pay> FindPunctualByPubblication(Pay demo, string commaseparatedstatus, string commaseparatedtype)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_byPubblication_VIS", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Prefix", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Suffix", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Stato", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar);

            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            cmd.Parameters["@Prefix"].Value = DbValueConverter.getDbValueFromString(demo.PubblicazionePrefisso.ToString());
            cmd.Parameters["@Suffix"].Value = DbValueConverter.getDbValueFromString(demo.PubblicazioneSuffisso);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<Pay> list = new List<Pay>();

            Pay obj;

            while (reader.Read())
            {
                obj = CompilePayFromReader(reader, false);
                list.Add(obj);
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Loads all attachments of a payment into demo.Attachments, replacing any list already
        /// there. The same list instance is returned.
        /// </summary>
        public List<PayAttachment> Attachments(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Attachments_ByPayId_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Pay", SqlDbType.Decimal);
            cmd.Parameters.Add("@Att_Type", SqlDbType.Int);

            cmd.Parameters["@Id_Pay"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            // @Att_Type is always DBNull here, while the overload below sends the attachment's
            // specific Tipo.
            cmd.Parameters["@Att_Type"].Value = DBNull.Value;

            using SqlDataReader reader = cmd.ExecuteReader();
            demo.Attachments = new List<PayAttachment>();

            while (reader.Read())
            {
                PayAttachment att = CompilePayAttachmentFromReader(reader, false);
                // Each attachment's stub Payment from the reader is replaced by demo itself. The
                // attachments then point back at the full payment object, and a later
                // Save(PayAttachment) uses its current Id.
                att.Payment = demo;

                demo.Attachments.Add(att);
            }

            reader.Close();

            return demo.Attachments;
        }

        /// <summary>
        /// Lists the attachments for att's payment and type, using a different procedure from
        /// Attachments(Pay). att itself is not modified, and the result is a new list owned by the
        /// caller.
        /// </summary>
        public List<PayAttachment> Attachments(PayAttachment att)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Attachments_ByPayIds_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Pay", SqlDbType.Decimal);
            cmd.Parameters.Add("@Att_Type", SqlDbType.Int);

            cmd.Parameters["@Id_Pay"].Value = DbValueConverter.getDbValueFromDecimalNullable(att.Payment.Id);
            cmd.Parameters["@Att_Type"].Value = DbValueConverter.getDbValueFromInt((int)att.Tipo);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<PayAttachment> atts = new List<PayAttachment>();

            while (reader.Read())
            {
                PayAttachment newatt = CompilePayAttachmentFromReader(reader, false);
                // Every returned attachment shares the same Payment instance as att, not a copy of
                // it.
                newatt.Payment = att.Payment;

                atts.Add(newatt);
            }

            reader.Close();

            return atts;
        }

        /// <summary>
        /// Loads the files of one attachment into demo.Files, but only when its state is Inserted.
        /// For any other state no query runs, and whatever demo.Files already holds is returned
        /// untouched.
        /// </summary>
        public List<PayAttachmentFile> AttachmentFile(PayAttachment demo)
        {
            if (demo.Stato == PayAttachmentStatus.Inserted)
            {
                SqlCommand cmd = new SqlCommand("SP_Payments_Attachments_File_ByAttId_LIST", this.Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Id_Att", SqlDbType.Decimal);

                cmd.Parameters["@Id_Att"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
                using SqlDataReader reader = cmd.ExecuteReader();
                // The list is replaced before reading. Files from an earlier call are discarded,
                // and an attachment with no file rows ends with an empty list.
                demo.Files = new List<PayAttachmentFile>();

                while (reader.Read())
                {
                    PayAttachmentFile file = CompilePayAttachmentFileFromReader(reader, false);
                    demo.Files.Add(file);
                }

                reader.Close();
            }

            return demo.Files;
        }

        public Pay Save(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_REG", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter p = cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            p.Direction = ParameterDirection.InputOutput;

            cmd.Parameters.Add("@Tipo", SqlDbType.Int);
            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Autore", SqlDbType.Decimal);
            cmd.Parameters.Add("@Beneficiario_Tipo", SqlDbType.Int);
            cmd.Parameters.Add("@Beneficiario_PIVA_CF", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Beneficiario_Ragione_Nome", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Importo", SqlDbType.Decimal);
            cmd.Parameters.Add("@Norma_Titolo", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Ufficio_Procedimento", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Responsabile_Procedimento", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Modalita_Assegnazione", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Stato", SqlDbType.Int);
            cmd.Parameters.Add("@Inserimento", SqlDbType.DateTime);
            cmd.Parameters.Add("@Modifica", SqlDbType.DateTime);
            cmd.Parameters.Add("@Mandato", SqlDbType.DateTime);
            cmd.Parameters.Add("@Impegno", SqlDbType.DateTime);
            cmd.Parameters.Add("@Note", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Note_Annullamento", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Privacy", SqlDbType.Bit);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromInt((int)demo.Tipo);
            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            cmd.Parameters["@Id_Autore"].Value = DbValueConverter.getDbValueFromDecimal(demo.IdAutore);
            cmd.Parameters["@Beneficiario_Tipo"].Value = DbValueConverter.getDbValueFromInt((int)demo.BeneficiarioTipo);
            cmd.Parameters["@Beneficiario_PIVA_CF"].Value = DbValueConverter.getDbValueFromString(demo.BeneficiarioPIvaCf);
            cmd.Parameters["@Beneficiario_Ragione_Nome"].Value = DbValueConverter.getDbValueFromString(demo.BeneficiarioRagioneNome);
            // Importo and Privacy are assigned directly, without the converter, as a decimal for
            // the Decimal parameter and a bool for the Bit parameter.
            cmd.Parameters["@Importo"].Value = demo.Importo;
            cmd.Parameters["@Norma_Titolo"].Value = DbValueConverter.getDbValueFromString(demo.NormaTitolo);
            cmd.Parameters["@Ufficio_Procedimento"].Value = DbValueConverter.getDbValueFromString(demo.UfficioProcedimento);
            cmd.Parameters["@Responsabile_Procedimento"].Value = DbValueConverter.getDbValueFromString(demo.ResponsabileProcedimento);
            cmd.Parameters["@Modalita_Assegnazione"].Value = DbValueConverter.getDbValueFromString(demo.ModalitaAssegnazione);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromInt((int)demo.Stato);
            cmd.Parameters["@Inserimento"].Value = DbValueConverter.getDbValueFromDateTime(demo.Inserimento);
            cmd.Parameters["@Modifica"].Value = DbValueConverter.getDbValueFromDateTime(demo.Modifica);
            cmd.Parameters["@Mandato"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Mandato);
            cmd.Parameters["@Impegno"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Impegno);
            cmd.Parameters["@Note"].Value = DbValueConverter.getDbValueFromString(demo.Note);
            cmd.Parameters["@Note_Annullamento"].Value = DbValueConverter.getDbValueFromString(demo.NoteAnnullamento);
            cmd.Parameters["@Privacy"].Value = demo.Privacy;

            // The rows-affected count from ExecuteNonQuery is not used; only the output parameter
            // matters.
            cmd.ExecuteNonQuery();

            // The procedure must leave a value in @Id. Unboxing DBNull to Decimal throws
            // InvalidCastException, so a missing Id makes Save throw after the write has already
            // run inside the transaction.
            demo.Id = (Decimal)cmd.Parameters["@Id"].Value;

            return demo;
        }

        /// <summary>
        /// Publishes a payment within the transaction and returns it with the prefix the procedure
        /// assigns. The caller supplies the suffix, state, mandate date, privacy flag and the
        /// comma-separated type list.
        /// </summary>
        public Pay Publish(Pay demo, string commaseparatedtype)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Publish_UPD", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Pubblicazione_Suffisso", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Id_Risorsa", SqlDbType.Decimal);
            cmd.Parameters.Add("@Stato", SqlDbType.Int);
            cmd.Parameters.Add("@Mandato", SqlDbType.DateTime);
            cmd.Parameters.Add("@Privacy", SqlDbType.Bit);
            cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar);

            SqlParameter p = cmd.Parameters.Add("@Pubblicazione_Prefisso", SqlDbType.Int);
            // p.Value is never set before execution; the prefix only flows back from the
            // procedure.
            p.Direction = ParameterDirection.Output;

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Pubblicazione_Suffisso"].Value = DbValueConverter.getDbValueFromString(demo.PubblicazioneSuffisso);
            cmd.Parameters["@Id_Risorsa"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromInt((int)demo.Stato);
            cmd.Parameters["@Mandato"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Mandato);
            cmd.Parameters["@Privacy"].Value = demo.Privacy;
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            cmd.ExecuteNonQuery();

            // The (int) cast unboxes the output into the nullable property. As with Save, a DBNull
            // prefix throws instead of clearing the property.
            demo.PubblicazionePrefisso = (int)p.Value;

            return demo;
        }

        /// <summary>
        /// Sends the cancellation note and state for demo.Id within the transaction. The caller
        /// sets Stato and NoteAnnullamento beforehand, and demo is returned as passed, with nothing
        /// read back.
        /// </summary>
        public Pay Cancel(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Cancel_UPD", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Note_Annullamento", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Stato", SqlDbType.Int);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Note_Annullamento"].Value = DbValueConverter.getDbValueFromString(demo.NoteAnnullamento);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromInt((int)demo.Stato);

            cmd.ExecuteNonQuery();

            return demo;
        }

        public PayAttachment Save(PayAttachment demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Attachment_REG", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter p = cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            p.Direction = ParameterDirection.InputOutput;

            cmd.Parameters.Add("@Id_Pay", SqlDbType.Decimal);
            cmd.Parameters.Add("@Tipo", SqlDbType.Int);
            cmd.Parameters.Add("@Stato", SqlDbType.Int);
            cmd.Parameters.Add("@Descrizione", SqlDbType.NVarChar);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Id_Pay"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Payment.Id);
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromInt((int)demo.Tipo);
            cmd.Parameters["@Stato"].Value = DbValueConverter.getDbValueFromInt((int)demo.Stato);
            cmd.Parameters["@Descrizione"].Value = DbValueConverter.getDbValueFromString(demo.Descrizione);

            cmd.ExecuteNonQuery();

            demo.Id = (Decimal?)cmd.Parameters["@Id"].Value;

            return demo;
        }

        public PayAttachmentFile Save(PayAttachmentFile demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Attachment_File_REG", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter p = cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            p.Direction = ParameterDirection.InputOutput;

            cmd.Parameters.Add("@Id_Att", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Repository", SqlDbType.NVarChar);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Id_Att"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdAtt.Id);
            cmd.Parameters["@Id_Repository"].Value = DbValueConverter.getDbValueFromString(demo.IdRepository);

            cmd.ExecuteNonQuery();

            demo.Id = (Decimal?)cmd.Parameters["@Id"].Value;

            return demo;
        }

        /// <summary>
        /// Saves the payment and then each attachment, in that order, in the same transaction.
        /// Saving the payment first matters for a new record: attachments whose Payment is this
        /// same object, as Attachments(Pay) arranges, pick up the Id just written back. Attachment
        /// files are not saved here.
        /// </summary>
        public Pay Update(Pay demo)
        {
            // Save compenso
            demo = this.Save(demo);

            // Save attachments
            if (demo.Attachments != null)
            {
                // Save(PayAttachment) fills att.Id on the same object it returns, so the discarded
                // return value loses nothing.
                foreach (PayAttachment att in demo.Attachments)
                    this.Save(att);
            }

            return demo;
        }

        public int Delete(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_DEL", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);

            // demo.Id is assigned without conversion; a null Id leaves @Id unsupplied (not DBNull).
            // The return value is the rows-affected count from ExecuteNonQuery.
            cmd.Parameters["@Id"].Value = demo.Id;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes one attachment file by its Id and its attachment's Id, and returns the
        /// rows-affected count. Both values are assigned without the converter, and demo.IdAtt must
        /// not be null because its Id is read.
        /// </summary>
        public int DeleteAttachmentFile(PayAttachmentFile demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Attachment_File_DEL", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Att", SqlDbType.Decimal);

            cmd.Parameters["@Id"].Value = demo.Id;
            cmd.Parameters["@Id_Att"].Value = demo.IdAtt.Id;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the Ufficio_Procedimento column of every row the procedure yields. The office
        /// text comes from demo.UfficioProcedimento and the extra filter text from demo.Note.
        /// </summary>
        public List<string> FindOffices(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Offices_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Ufficio", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Filtro", SqlDbType.NVarChar);

            cmd.Parameters["@Ufficio"].Value = DbValueConverter.getDbValueFromString(demo.UfficioProcedimento);
            // Every @Filtro value in this class passes true as the converter's second argument.
            // @Ufficio here uses the one-argument form.
            cmd.Parameters["@Filtro"].Value = DbValueConverter.getDbValueFromString(demo.Note, true);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<string> list = new List<string>();

            while (reader.Read())
            {
                list.Add(DbValueConverter.getDbValueToString(reader, "Ufficio_Procedimento"));
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Returns the Responsabile_Procedimento column of each row. The rows are filtered by the
        /// person text, the office and the filter text carried in demo.Note.
        /// </summary>
        public List<string> FindLiable(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Liable_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Responsabile", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Ufficio", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Filtro", SqlDbType.NVarChar);

            cmd.Parameters["@Responsabile"].Value = DbValueConverter.getDbValueFromString(demo.ResponsabileProcedimento);
            // Here @Ufficio uses the two-argument converter with true, unlike FindOffices.
            cmd.Parameters["@Ufficio"].Value = DbValueConverter.getDbValueFromString(demo.UfficioProcedimento, true);
            cmd.Parameters["@Filtro"].Value = DbValueConverter.getDbValueFromString(demo.Note, true);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<string> list = new List<string>();

            while (reader.Read())
            {
                list.Add(DbValueConverter.getDbValueToString(reader, "Responsabile_Procedimento"));
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// Returns beneficiaries as a dictionary keyed by Beneficiario_PIVA_Cf, with
        /// Beneficiario_Ragione_Nome as the value. The rows are filtered by demo's identifier, its
        /// BeneficiarioTipo as an integer, and the filter text in demo.Note.
        /// </summary>
        public Dictionary<string, string> FindBeneficiary(Pay demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Beneficiary_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@PivaCf", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Type", SqlDbType.Int);
            cmd.Parameters.Add("@Filtro", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar);

            cmd.Parameters["@PivaCf"].Value = DbValueConverter.getDbValueFromString(demo.BeneficiarioPIvaCf);
            cmd.Parameters["@Type"].Value = DbValueConverter.getDbValueFromInt((int)demo.BeneficiarioTipo);
            cmd.Parameters["@Filtro"].Value = DbValueConverter.getDbValueFromString(demo.Note, true);
            // @Tipo is always DBNull in this overload; the overload below passes a type list
            // instead.
            cmd.Parameters["@Tipo"].Value = DBNull.Value;

            using SqlDataReader reader = cmd.ExecuteReader();
            Dictionary<string, string> list = new Dictionary<string, string>();

            while (reader.Read())
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so the procedure must
                // return each Beneficiario_PIVA_Cf at most once. A null key would throw
                // ArgumentNullException.
                list.Add(DbValueConverter.getDbValueToString(reader, "Beneficiario_PIVA_Cf"), DbValueConverter.getDbValueToString(reader, "Beneficiario_Ragione_Nome"));
            }

            reader.Close();

            return list;
        }

        /// <summary>
        /// commaseparatedtype is a comma-separated list of payment types that narrows the
        /// beneficiaries to those of payments of these types.
        /// </summary>
        public Dictionary<string, string> FindBeneficiary(Pay demo, string commaseparatedtype)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Beneficiary_LIST", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@PivaCf", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Type", SqlDbType.Int);
            cmd.Parameters.Add("@Filtro", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Tipo", SqlDbType.NVarChar);

            cmd.Parameters["@PivaCf"].Value = DbValueConverter.getDbValueFromString(demo.BeneficiarioPIvaCf);
            cmd.Parameters["@Type"].Value = DbValueConverter.getDbValueFromInt((int)demo.BeneficiarioTipo);
            cmd.Parameters["@Filtro"].Value = DbValueConverter.getDbValueFromString(demo.Note, true);
            cmd.Parameters["@Tipo"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

            using SqlDataReader reader = cmd.ExecuteReader();
            Dictionary<string, string> list = new Dictionary<string, string>();

            while (reader.Read())
            {
                // The same duplicate-key rule applies as in the overload above. The only
                // difference between the two overloads is the @Tipo value.
                list.Add(DbValueConverter.getDbValueToString(reader, "Beneficiario_PIVA_Cf"), DbValueConverter.getDbValueToString(reader, "Beneficiario_Ragione_Nome"));
            }

            reader.Close();

            return list;
        }

        public PayToEmployeeOrConsultant Save(PayToEmployeeOrConsultant demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_To_Employees_Or_Consultants_REG", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);

            SqlParameter p = cmd.Parameters.Add("@Id_PayTo", SqlDbType.Decimal);
            p.Direction = ParameterDirection.InputOutput;

            cmd.Parameters.Add("@Causa_Incarico", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Componente_Variabile", SqlDbType.Decimal);
            cmd.Parameters.Add("@Inizio", SqlDbType.DateTime);
            cmd.Parameters.Add("@Fine", SqlDbType.DateTime);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Id_PayTo"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdPayToEmployeeOrConsultant);
            cmd.Parameters["@Causa_Incarico"].Value = DbValueConverter.getDbValueFromString(demo.CausaIncarico);
            cmd.Parameters["@Componente_Variabile"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.ComponenteVariabile);
            cmd.Parameters["@Inizio"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Inizio);
            cmd.Parameters["@Fine"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Fine);


            cmd.ExecuteNonQuery();

            demo.IdPayToEmployeeOrConsultant = (Decimal?)cmd.Parameters["@Id_PayTo"].Value;

            return demo;
        }

        /// <summary>
        /// Deletes by demo.Id, which goes through the nullable converter unlike in Delete(Pay), and
        /// returns the rows-affected count.
        /// </summary>
        public int Delete(PayToEmployeeOrConsultant demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_To_Employees_Or_Consultants_DEL", this.Db.getConnection(), this.Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Follows the same lookup shape as Load(Pay) but calls the employee-or-consultant
        /// procedure. Its compiler also reads Id_PayTo, Componente_Variabile, Causa_Incarico,
        /// Inizio and Fine. Returns null when no row comes back.
        /// </summary>
        public PayToEmployeeOrConsultant Load(PayToEmployeeOrConsultant demo)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_To_Employees_Or_Consultants_VIS", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Resource", SqlDbType.Decimal);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
            cmd.Parameters["@Id_Resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.IdRisorsa);

            using SqlDataReader reader = cmd.ExecuteReader();
            PayToEmployeeOrConsultant obj = null;

            if (reader.Read())
            {
                obj = CompilePayToEmployeeOrConsultantFromReader(reader);
            }

            reader.Close();

            return obj;
        }

        /// <summary>
        /// Follows the same chain as LoadAll(Pay): the detail record, then its attachments, then
        /// the files of attachments in the Inserted state. Returns null if the record is missing.
        /// </summary>
        public PayToEmployeeOrConsultant LoadAll(PayToEmployeeOrConsultant demo)
        {
            demo = this.Load(demo);

            if (demo == null)
                return demo;

            this.Attachments(demo);
            foreach (PayAttachment att in demo.Attachments)
                this.AttachmentFile(att);

            return demo;
        }



        /// <summary>
        /// Reports whether the procedure returns at least one row for the document and resource
        /// ids. The row's contents are never read, so only existence counts.
        /// </summary>
        public bool IsDocumentInResource(decimal docid, decimal resourceid)
        {
            SqlCommand cmd = new SqlCommand("SP_Payments_Document_In_Resource_VIS", this.Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@docid", SqlDbType.Decimal);
            cmd.Parameters.Add("@resourceid", SqlDbType.Decimal);

            // Both ids are plain decimals and are assigned directly, without the converter.
            cmd.Parameters["@docid"].Value = docid;
            cmd.Parameters["@resourceid"].Value = resourceid;

            using SqlDataReader reader = cmd.ExecuteReader();
            bool found = false;

            if (reader.Read())
            {
                found = true;
            }

            reader.Close();

            return found;
        }


        #region Functions

        /// <summary>
        /// Maps the current reader row to a new Pay, looking up each column by name through
        /// DbValueConverter. Find, FindByText, both publication searches and Load(Pay) all share
        /// this mapping.
        /// </summary>
        private Pay CompilePayFromReader(SqlDataReader reader, bool withsecuritydata)
        {
            // Integer columns are cast straight to PayType, BeneficiaryType and PayStatus. C#
            // allows enum values with no named member, so an unexpected code gives an unnamed
            // value rather than an error.
            Pay obj = new Pay()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),
                PubblicazionePrefisso = DbValueConverter.getDbValueToIntNullable(reader, "Pubblicazione_Prefisso"),
                PubblicazioneSuffisso = DbValueConverter.getDbValueToString(reader, "Pubblicazione_Suffisso"),
                Tipo = (PayType)DbValueConverter.getDbValueToInt(reader, "Tipo"),
                IdRisorsa = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Risorsa"),
                IdAutore = DbValueConverter.getDbValueToDecimal(reader, "Id_Autore"),
                BeneficiarioTipo = (BeneficiaryType)DbValueConverter.getDbValueToInt(reader, "Beneficiario_Tipo"),
                BeneficiarioPIvaCf = DbValueConverter.getDbValueToString(reader, "Beneficiario_PIVA_CF"),
                BeneficiarioRagioneNome = DbValueConverter.getDbValueToString(reader, "Beneficiario_Ragione_Nome"),
                Importo = DbValueConverter.getDbValueToDecimal(reader, "Importo"),
                NormaTitolo = DbValueConverter.getDbValueToString(reader, "Norma_Titolo"),
                UfficioProcedimento = DbValueConverter.getDbValueToString(reader, "Ufficio_Procedimento"),
                ResponsabileProcedimento = DbValueConverter.getDbValueToString(reader, "Responsabile_Procedimento"),
                ModalitaAssegnazione = DbValueConverter.getDbValueToString(reader, "Modalita_Assegnazione"),
                Stato = (PayStatus)DbValueConverter.getDbValueToInt(reader, "Stato"),
                Inserimento = DbValueConverter.getDbValueToDateTime(reader, "Inserimento"),
                Modifica = DbValueConverter.getDbValueToDateTime(reader, "Modifica"),
                Mandato = DbValueConverter.getDbValueToDateTimeNullable(reader, "Mandato"),
                Impegno = DbValueConverter.getDbValueToDateTimeNullable(reader, "Impegno"),
                Note = DbValueConverter.getDbValueToString(reader, "Note"),
                NoteAnnullamento = DbValueConverter.getDbValueToString(reader, "Note_Annullamento"),
                Privacy = DbValueConverter.getDbValueToString(reader, "Privacy").Equals("false", StringComparison.OrdinalIgnoreCase) ? false : true,
            };

            // Privacy is read as text and is false only when it equals "false" ignoring case. A
            // value read as "False" gives false, while "True" or any other text gives true.
            return obj;
        }

        /// <summary>
        /// Maps a row to a PayAttachment whose Payment is a stub Pay holding only Id_Pay. The
        /// Attachments overloads replace that stub with the real payment object they already have.
        /// </summary>
        private PayAttachment CompilePayAttachmentFromReader(SqlDataReader reader, bool withsecuritydata)
        {
            PayAttachment obj = new PayAttachment()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),

                Payment = new Pay()
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Pay")
                },

                Tipo = (PayAttachmentType)DbValueConverter.getDbValueToInt(reader, "Tipo"),
                Stato = (PayAttachmentStatus)DbValueConverter.getDbValueToInt(reader, "Stato"),

                Descrizione = DbValueConverter.getDbValueToString(reader, "Descrizione")
            };

            return obj;
        }

        /// <summary>
        /// Maps a file row. IdAtt is a stub PayAttachment carrying only the parent id, read with
        /// the non-nullable decimal getter, unlike the nullable Id.
        /// </summary>
        private PayAttachmentFile CompilePayAttachmentFileFromReader(SqlDataReader reader, bool withsecuritydata)
        {
            PayAttachmentFile obj = new PayAttachmentFile()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),

                IdAtt = new PayAttachment() { Id = DbValueConverter.getDbValueToDecimal(reader, "Id_Att") },
                IdRepository = DbValueConverter.getDbValueToString(reader, "Id_Repository")
            };

            return obj;
        }
        /// <summary>
        /// Reads the same payment columns as CompilePayFromReader plus the five detail columns. The
        /// two payment mappings must be kept in step when payment columns change.
        /// </summary>
        private PayToEmployeeOrConsultant CompilePayToEmployeeOrConsultantFromReader(SqlDataReader reader)
        {
            PayToEmployeeOrConsultant obj = new PayToEmployeeOrConsultant()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),
                PubblicazionePrefisso = DbValueConverter.getDbValueToIntNullable(reader, "Pubblicazione_Prefisso"),
                PubblicazioneSuffisso = DbValueConverter.getDbValueToString(reader, "Pubblicazione_Suffisso"),
                Tipo = (PayType)DbValueConverter.getDbValueToInt(reader, "Tipo"),
                IdRisorsa = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Risorsa"),
                IdAutore = DbValueConverter.getDbValueToDecimal(reader, "Id_Autore"),
                BeneficiarioTipo = (BeneficiaryType)DbValueConverter.getDbValueToInt(reader, "Beneficiario_Tipo"),
                BeneficiarioPIvaCf = DbValueConverter.getDbValueToString(reader, "Beneficiario_PIVA_CF"),
                BeneficiarioRagioneNome = DbValueConverter.getDbValueToString(reader, "Beneficiario_Ragione_Nome"),
                Importo = DbValueConverter.getDbValueToDecimal(reader, "Importo"),
                NormaTitolo = DbValueConverter.getDbValueToString(reader, "Norma_Titolo"),
                UfficioProcedimento = DbValueConverter.getDbValueToString(reader, "Ufficio_Procedimento"),
                ResponsabileProcedimento = DbValueConverter.getDbValueToString(reader, "Responsabile_Procedimento"),
                ModalitaAssegnazione = DbValueConverter.getDbValueToString(reader, "Modalita_Assegnazione"),
                Stato = (PayStatus)DbValueConverter.getDbValueToInt(reader, "Stato"),
                Inserimento = DbValueConverter.getDbValueToDateTime(reader, "Inserimento"),
                Modifica = DbValueConverter.getDbValueToDateTime(reader, "Modifica"),
                Mandato = DbValueConverter.getDbValueToDateTimeNullable(reader, "Mandato"),
                Impegno = DbValueConverter.getDbValueToDateTimeNullable(reader, "Impegno"),
                Note = DbValueConverter.getDbValueToString(reader, "Note"),
                NoteAnnullamento = DbValueConverter.getDbValueToString(reader, "Note_Annullamento"),
                Privacy = DbValueConverter.getDbValueToString(reader, "Privacy").Equals("false", StringComparison.OrdinalIgnoreCase) ? false : true,

                IdPayToEmployeeOrConsultant = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_PayTo"),
                ComponenteVariabile = DbValueConverter.getDbValueToDecimalNullable(reader, "Componente_Variabile"),
                CausaIncarico = DbValueConverter.getDbValueToString(reader, "Causa_Incarico"),
                Inizio = DbValueConverter.getDbValueToDateTimeNullable(reader, "Inizio"),
                Fine = DbValueConverter.getDbValueToDateTimeNullable(reader, "Fine")
            };

            return obj;
        }
        #endregion
    }
}
