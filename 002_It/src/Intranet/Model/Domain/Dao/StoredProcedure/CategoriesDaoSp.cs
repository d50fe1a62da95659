using System;
using System.Data;
using System.Data.SqlClient;
using Intranet.Model.Domain.Categorie;
using System.Collections.Generic;
using Intranet.Model.View.Commons;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Helper.Dao.Sql;

namespace Intranet.Model.Domain.Dao.StoredProcedure {
    /// <summary>Dao per le categorie realizzato tramite Stored Procedure.</summary>
    public class CategoriesDaoSp : BaseDaoSp, ICategoriesDao {

        public CategoriesDaoSp(It.Garvanex.Db.Model.Domain.Dao.IConnectionManager<SqlConnection, SqlTransaction> db): base(db) { }

        public CategoriesDaoSp(It.Garvanex.Db.Model.Domain.Dao.IConnectionReaper db): base(db) { }

        /// <summary>
        /// Lista minimale delle Categorie senza alcun controllo sulle risorse.
        /// </summary>
        /// <returns></returns>
        public List<IdDeno> List() {

            // Passing an empty string for @denoPart asks the same procedure with no name filter;
            // how it treats empty is decided in the procedure.
            return ListIdDeno("SP_DOC_Categorie_LIST", "", "@denoPart");
        }

        /// <summary>
        /// Lista minimale delle Categorie senza alcun controllo sulle risorse cercando per denominazione.
        /// </summary>
        /// <param name="denominazione">parte della denominazione</param>
        /// <returns>IdDeno</returns>
        public List<IdDeno> List(string denominazione) {
            return ListIdDeno("SP_DOC_Categorie_LIST", denominazione, "@denoPart");
        }

        /// <summary>
        /// Lista categorie per Id Gruppo.
        /// </summary>
        /// <param name="idGruppo"></param>
        /// <returns></returns>
        public List<Categoria> List(decimal idGruppo) {
            // Returns an empty list when the group has no categories.
            List<Categoria> categorie = new List<Categoria>();
            try {
                // No transaction is attached to the command, so it throws while Db has a
                // transaction open on the shared connection.
                SqlCommand Cmd = new SqlCommand("SP_DOC_Categorie_Gruppi_X_Categorie_LIST", Db.getConnection());
                Cmd.Parameters.Add("@Id_Gruppo", SqlDbType.Decimal);
                Cmd.Parameters["@Id_Gruppo"].Value = idGruppo;
                Cmd.CommandType = CommandType.StoredProcedure;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                // Column names here carry the Categoria_ prefix, unlike the authorization
                // procedures below.
                while (Rdr.Read()) {
                    categorie.Add(new Categoria() {
                        Id = Rdr.getDbValueToDecimal("Id_Categoria"),
                        Denominazione = Rdr.getDbValueToString("Categoria_Denominazione"),
                        Descrizione = Rdr.getDbValueToString("Categoria_Descrizione"),
                        CodiceGerarchia = Rdr.getDbValueToString("Categoria_Codice_Gerarchia"),
                        IdPadre = Rdr.getDbValueToDecimal("Categoria_Id_Padre")
                    }
                    );
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
            return categorie;
        }

        /// <summary>Lista delle categorie associate a una risorsa e a un modulo.</summary>
        /// <remarks>Vengono controllate tutte le categorie associate al modulo specificato e per ciascuna
        /// verifica se c'è una relazione con una risorsa oppure se la risorsa non è stata associata a nessuna
        /// categoria del modulo (quindi tutte le risorse sono abilitate).</remarks>
        public List<Categoria> ListWithChilds(Resource resource, Module module) {

            // The WithChilds procedure also returns child categories, unlike List(resource,
            // module) below.
            List<Categoria> categorie = new List<Categoria>();
            try {
                SqlCommand Cmd = new SqlCommand("SP_AUTHORIZATION_Categorie_Resources_X_Module_WithChilds_LIST", Db.getConnection());
                Cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
                // resource and module must be non-null, since their Id is read before the call.
                Cmd.Parameters["@Resource_Id"].Value = resource.Id;
                Cmd.Parameters["@Module_Id"].Value = module.Id;
                Cmd.CommandType = CommandType.StoredProcedure;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                while (Rdr.Read()) {
                    categorie.Add(new Categoria() {
                        Id = Rdr.getDbValueToDecimal("Id"),
                        Denominazione = Rdr.getDbValueToString("Denominazione"),
                        Descrizione = Rdr.getDbValueToString("Descrizione"),
                        CodiceGerarchia = Rdr.getDbValueToString("Codice_Gerarchia"),
                        IdPadre = Rdr.getDbValueToDecimal("Id_Padre")
                    }
                    );
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
            return categorie;
        }

        /// <summary>Lista delle categorie associate a un utente, a una risorsa e a un modulo.</summary>
        /// <remarks>Vengono controllate tutte le categorie associate all'utente specificato e
        /// relativamente agli accessi in lettura al modulo specificato.</remarks>
        public List<Categoria> ListWithChilds(User user, Resource resource, Module module) {

            List<Categoria> categorie = new List<Categoria>();
            try {
                // Looks the user up by Username rather than Id, so the name must match the stored
                // login exactly as the procedure compares it.
                SqlCommand Cmd = new SqlCommand("SP_AUTHORIZATION_Categorie_Users_X_Resources_X_Module_WithChildsByUsername_LIST", Db.getConnection());
                Cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
                Cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
                // A null Username would be sent as a parameter with a null value, which does not
                // become DBNull, so the procedure call would fail with a missing parameter.
                Cmd.Parameters["@Username"].Value = user.Username;
                Cmd.Parameters["@Resource_Id"].Value = resource.Id;
                Cmd.Parameters["@Module_Id"].Value = module.Id;
                Cmd.CommandType = CommandType.StoredProcedure;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                while (Rdr.Read()) {
                    categorie.Add(new Categoria() {
                        Id = Rdr.getDbValueToDecimal("Id"),
                        Denominazione = Rdr.getDbValueToString("Denominazione"),
                        Descrizione = Rdr.getDbValueToString("Descrizione"),
                        CodiceGerarchia = Rdr.getDbValueToString("Codice_Gerarchia"),
                        IdPadre = Rdr.getDbValueToDecimal("Id_Padre")
                    }
                    );
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
            return categorie;
        }

        /// <summary>Lista delle categorie associate a una risorsa e a un modulo.</summary>
        /// <remarks>Vengono controllate tutte le categorie associate al modulo specificato e per ciascuna
        /// verifica se c'è una relazione con una risorsa oppure se la risorsa non è stata associata a nessuna
        /// categoria del modulo (quindi tutte le risorse sono abilitate).</remarks>
        public List<Categoria> List(Resource resource, Module module) {

            List<Categoria> categorie = new List<Categoria>();
            try {
                // Same columns as ListWithChilds, but this procedure is named without the child
                // expansion.
                SqlCommand Cmd = new SqlCommand("SP_AUTHORIZATION_Categorie_Resources_X_Module_LIST", Db.getConnection());
                Cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
                Cmd.Parameters["@Resource_Id"].Value = resource.Id;
                Cmd.Parameters["@Module_Id"].Value = module.Id;
                Cmd.CommandType = CommandType.StoredProcedure;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                while (Rdr.Read()) {
                    categorie.Add(new Categoria() {
                        Id = Rdr.getDbValueToDecimal("Id"),
                        Denominazione = Rdr.getDbValueToString("Denominazione"),
                        Descrizione = Rdr.getDbValueToString("Descrizione"),
                        CodiceGerarchia = Rdr.getDbValueToString("Codice_Gerarchia"),
                        IdPadre = Rdr.getDbValueToDecimal("Id_Padre")
                    }
                    );
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
            return categorie;
        }

        /// <summary>Lista delle categorie associate a un utente, a una risorsa e a un modulo.</summary>
        /// <remarks>Vengono controllate tutte le categorie associate all'utente specificato e
        /// relativamente agli accessi in lettura al modulo specificato.</remarks>
        public List<Categoria> List(User user, Resource resource, Module module) {

            List<Categoria> categorie = new List<Categoria>();
            try {
                // Filters by user as well as resource and module; an empty list means nothing is
                // readable for that combination.
                SqlCommand Cmd = new SqlCommand("SP_AUTHORIZATION_Categorie_Users_X_Resources_X_Module_ByUsername_LIST", Db.getConnection());
                Cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
                Cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
                Cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
                Cmd.Parameters["@Username"].Value = user.Username;
                Cmd.Parameters["@Resource_Id"].Value = resource.Id;
                Cmd.Parameters["@Module_Id"].Value = module.Id;
                Cmd.CommandType = CommandType.StoredProcedure;
                using SqlDataReader Rdr = Cmd.ExecuteReader();
                while (Rdr.Read()) {
                    categorie.Add(new Categoria() {
                        Id = Rdr.getDbValueToDecimal("Id"),
                        Denominazione = Rdr.getDbValueToString("Denominazione"),
                        Descrizione = Rdr.getDbValueToString("Descrizione"),
                        CodiceGerarchia = Rdr.getDbValueToString("Codice_Gerarchia"),
                        IdPadre = Rdr.getDbValueToDecimal("Id_Padre")
                    }
                    );
                }
                Rdr.Close();
            }
            catch (SqlException) {
                throw;
            }
            return categorie;
        }

    }
}
