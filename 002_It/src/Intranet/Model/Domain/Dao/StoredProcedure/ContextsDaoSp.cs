/*
 * Runs stored procedures on documents placed in contexts and on which context a resource uses,
 * over the connection held by the base class's Db. The two read methods create their commands with
 * the connection alone. SaveImportance and SwitchImportance also pass Db.getTransaction(), so
 * their writes join whatever transaction the caller has started and commit or roll back with it.
 * Each method catches SqlException only to rethrow it, which keeps the stack trace and leaves
 * handling to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Contesti;
using Intranet.Model.Domain.Documenti;
using It.Garvanex.Helper.Dao.Sql;

namespace Intranet.Model.Domain.Dao.StoredProcedure {
    /// <summary>Dao per i contesti realizzato tramite Stored Procedure.</summary>
    public class ContextsDaoSp : BaseDaoSp, IContextsDao {

        public ContextsDaoSp(It.Garvanex.Db.Model.Domain.Dao.IConnectionManager<SqlConnection, SqlTransaction> db): base(db) { }

        public ContextsDaoSp(It.Garvanex.Db.Model.Domain.Dao.IConnectionReaper db): base(db) { }

        /// <summary>
        /// Returns the MaxImportanza column of the first row as text: null when the procedure
        /// returns no row, "0" when the column is NULL, and otherwise the value's ToString().
        /// </summary>
        public string LoadMaxImportance(decimal idContext, decimal idDocType) {

            string maxImportance = null;
            try {
                // No transaction is passed here, so in ADO.NET ExecuteReader throws
                // InvalidOperationException while a transaction is pending on this connection;
                // call this outside one.
                SqlCommand Cmd = new SqlCommand("SP_DOC_Documenti_X_Contesti_max_importance_as_int_VIS", Db.getConnection());
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.Add("@idDocType", SqlDbType.Decimal);
                Cmd.Parameters.Add("@idContesto", SqlDbType.Decimal);
                Cmd.Parameters["@idDocType"].Value = idDocType;
                Cmd.Parameters["@idContesto"].Value = idContext;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                if (Rdr.Read()) {
                    // For example, a MaxImportanza of 3 becomes "3", and a NULL becomes "0", so
                    // the result is null only when no row came back.
                    maxImportance = ((Rdr["MaxImportanza"] != DBNull.Value) ? Rdr["MaxImportanza"].ToString() : "0");
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }

            return maxImportance;
        }

        /// <summary>
        /// Writes one document's importance within one context. Importanza is sent as NVarChar, the
        /// same string form that LoadMaxImportance returns.
        /// </summary>
        public void SaveImportance(DocumentoContesto docCont) {
            try {
                SqlCommand Cmd = new SqlCommand("SP_DOC_Documenti_X_Contesti_REG_Importanza", Db.getConnection(), Db.getTransaction());
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Id_Contesto", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Importanza", SqlDbType.NVarChar);
                Cmd.Parameters["@Id_Documento"].Value = docCont.IdDocumento;
                Cmd.Parameters["@Id_Contesto"].Value = docCont.IdContesto;
                Cmd.Parameters["@Importanza"].Value = docCont.Importanza;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
        }
        /// <summary>
        /// Swtich dell'importanza assegnata al documento con un altro. E' possibile scambiare l'importanza anche un documento vuoto.
        /// </summary>
        /// <param name="docCont">Documento con l'importanza da aggiornare</param>
        /// <param name="docContToSwitch">Documento attualmente all'importanza richiesta dal docCont</param>
        public void SwitchImportance(DocumentoContesto docCont, DocumentoContesto docContToSwitch) {
            try {
                // Like SaveImportance, the swap enlists in Db's current transaction.
                SqlCommand Cmd = new SqlCommand("SP_DOC_Documenti_X_Contesti_Scambio_Importanza_REG", Db.getConnection(), Db.getTransaction());
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Id_DocumentoScambio", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Id_Contesto", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Importanza", SqlDbType.NVarChar);
                Cmd.Parameters.Add("@ImportanzaScambio", SqlDbType.NVarChar);
                Cmd.Parameters["@Id_Contesto"].Value = docCont.IdContesto;
                Cmd.Parameters["@Id_Documento"].Value = docCont.IdDocumento;
                Cmd.Parameters["@Importanza"].Value = docCont.Importanza;
                // An IdDocumento of 0 on docContToSwitch is sent as NULL. This is how the
                // summary's empty document reaches the procedure: the target slot had no document
                // to swap with.
                Cmd.Parameters["@Id_DocumentoScambio"].Value = (docContToSwitch.IdDocumento == 0) ? DBNull.Value : (object)docContToSwitch.IdDocumento;
                Cmd.Parameters["@ImportanzaScambio"].Value = docContToSwitch.Importanza;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
        }

        /// <summary>
        /// Restituisce il contesto impostato per una data risorsa
        /// </summary>
        /// <param name="resource">id della risorsa</param>
        /// <returns></returns>
        public Contesto getContextByResource(decimal resource) {
            // Stays null when the procedure returns no row, so callers must check for null before
            // reading Id.
            Contesto contesto = null;
            try {
                SqlCommand Cmd = new SqlCommand("SP_AUTH_Resources_X_Contesti_Dati", Db.getConnection());
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Id_Contesto", SqlDbType.Decimal);
                Cmd.Parameters["@Resource_Id"].Value = resource;
                // @Id_Relazione is fixed at 1 and @Id_Contesto at NULL on every call; only the
                // resource id varies between calls.
                Cmd.Parameters["@Id_Relazione"].Value = 1;
                Cmd.Parameters["@Id_Contesto"].Value = DBNull.Value;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                if (Rdr.Read()) {
                    // Only Id is read from the row, so Denominazione, Website and WebsiteAlias
                    // stay null on the returned Contesto.
                    contesto = new Contesto() {
                        Id = Rdr.getDbValueToDecimal("Id_Contesto")
                    };
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
            return contesto;
        }
    }
}
