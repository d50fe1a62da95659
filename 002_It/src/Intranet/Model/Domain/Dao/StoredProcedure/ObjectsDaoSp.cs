/*
 * Sends document items and their text to and from SQL Server stored procedures, using the
 * connection and transaction exposed by the inherited Db. Save and SaveText join Db's current
 * transaction. Load and LoadText run on the bare connection, so reads must not overlap an open
 * write transaction on that connection. Save copies the id the procedure returns back into the
 * same Object, and LoadText and SaveText address the text by that IdObject.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.Domain.Objects;
using It.Garvanex.Db.Model.Domain.Dao;
using Object = Intranet.Model.Domain.Objects.Object;

 namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    public class ObjectsDaoSp : BaseDaoSp, IObjectsDao
    {
        /// <summary>
        /// Either constructor only forwards its connection source to BaseDaoSp; every method here
        /// then reaches the connection and transaction through the inherited Db.
        /// </summary>
        public ObjectsDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        {

        }

        public ObjectsDaoSp(IConnectionReaper db)
            : base(db)
        {

        }

        public Object Save(DocumentoObject dObj)
        {
            // obj is the very instance held by dObj, so the id assigned at the end is also visible
            // to the caller through dObj.IdObject.
            Object obj = dObj.IdObject;
            SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Objects_REG", Db.getConnection(), Db.getTransaction());
            cmd.Transaction = Db.getTransaction();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Object", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters.Add("@Title", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Abstract", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Id_Type", SqlDbType.Decimal);
            cmd.Parameters.Add("@Search_Keys", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);
            cmd.Parameters.Add("@Importanza", SqlDbType.NVarChar);

            cmd.Parameters["@Id_Documento"].Value = dObj.IdDocumento;
            cmd.Parameters["@Id_Object"].Value = obj.Id;
            // Null strings become DBNull so the procedure receives SQL NULL; Id, Type and the
            // DocumentoObject fields are passed as they are.
            cmd.Parameters["@Title"].Value = obj.Title ?? (object) DBNull.Value;
            cmd.Parameters["@Abstract"].Value = obj.Abstract ?? (object) DBNull.Value;
            cmd.Parameters["@Id_Type"].Value = obj.Type;
            cmd.Parameters["@Search_Keys"].Value = obj.SearchKeys ?? (object) DBNull.Value;
            cmd.Parameters["@Id_Relazione"].Value = dObj.IdRelazione;
            cmd.Parameters["@Importanza"].Value = dObj.Importanza;
            // The first column of the first returned row becomes the item's id. It must be a boxed
            // decimal, because a NULL result or an int-typed column makes this unboxing cast
            // throw.
            obj.Id = (decimal)cmd.ExecuteScalar();
            return obj;
        }

        /// <summary>
        /// Fills the given Text from the first row for its IdObject and returns the same instance.
        /// If there is no row, the text comes back unchanged. No transaction is passed, so this
        /// read throws while Db has a transaction open on the connection.
        /// </summary>
        public Text LoadText(Text text)
        {
            SqlCommand cmd = new SqlCommand("SP_DOC_Object_X_Text_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Object", SqlDbType.Decimal);

            cmd.Parameters["@Id_Object"].Value = text.IdObject;
            using SqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                // When a row exists every field is overwritten, so a NULL column clears a value
                // the caller had set; Code is read from the Code column, but SaveText writes it as
                // @Text_Code.
                text.TextPlain = reader["Text"] != DBNull.Value ? reader["Text"].ToString() : null;
                text.TextCodified = reader["Text_Codified"] != DBNull.Value ? reader["Text_Codified"].ToString() : null;
                text.Code = reader["Code"] != DBNull.Value ? reader["Code"].ToString() : null;
            }
            reader.Close();
            return text;
        }

        /// <summary>
        /// Reads one item by id; null when there is no row.
        /// </summary>
        public Object Load(decimal id)
        {
            Object obj = null;
            // Like LoadText, this command gets no transaction, so it cannot run while Db holds one
            // open on the same connection.
            SqlCommand cmd = new SqlCommand("SP_DOC_Objects_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Object", SqlDbType.Decimal);
            cmd.Parameters["@Id_Object"].Value = id;
            using SqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                // Id and Id_Type fall back to 0 when NULL or when the column is not decimal, since
                // "as decimal?" yields null for any other type. Missing dates become
                // DateTime.MinValue, and present ones are reparsed from their string form.
                obj = new Object()
                {
                    Id = reader["Id"] as decimal? ?? 0,
                    Title = reader["Title"] != DBNull.Value ? reader["Title"].ToString() : null,
                    Abstract = reader["Abstract"] != DBNull.Value ? reader["Abstract"].ToString() : null,
                    DateCreated = reader["Date_Created"] != DBNull.Value ? DateTime.Parse(reader["Date_Created"].ToString()) : DateTime.MinValue,
                    DateModified = reader["Date_Modified"] != DBNull.Value ? DateTime.Parse(reader["Date_Modified"].ToString()) : DateTime.MinValue,
                    SearchKeys = reader["Search_Keys"] != DBNull.Value ? reader["Search_Keys"].ToString() : null,
                    Type = reader["Id_Type"] as decimal? ?? 0
                };
            }
            reader.Close();
            return obj;
        }

        /// <summary>
        /// Writes the text of the item text.IdObject inside the current transaction and returns the
        /// same instance.
        /// </summary>
        public Text SaveText(Text text)
        {
            SqlCommand cmd = new SqlCommand("SP_DOC_Object_X_Text_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Object", SqlDbType.Decimal);
            cmd.Parameters.Add("@Text", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Text_Codified", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Text_Code", SqlDbType.NVarChar);
            cmd.Parameters["@Id_Object"].Value = text.IdObject;
            // Null text fields are sent as DBNull. The row count is discarded, so nothing here
            // shows whether a row was actually written.
            cmd.Parameters["@Text"].Value = text.TextPlain ?? (object)DBNull.Value;
            cmd.Parameters["@Text_Codified"].Value = text.TextCodified ?? (object)DBNull.Value;
            cmd.Parameters["@Text_Code"].Value = text.Code ?? (object)DBNull.Value;
            cmd.ExecuteNonQuery();
            return text;
        }
    }
}
