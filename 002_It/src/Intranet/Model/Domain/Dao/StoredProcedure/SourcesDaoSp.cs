/*
 * Reads source records through SQL Server stored procedures and turns each result row into a model
 * object. Each List overload builds a command on the connection from the base class, binds its
 * parameters, reads rows with a SqlDataReader and collects them into a new list. The parameterless
 * overload hands the procedure name to a shared base-class helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.View.Commons;
using It.Garvanex.Db.Model.Domain.Dao;

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    public class SourcesDaoSp : BaseDaoSp, ISourcesDao
    {
        public SourcesDaoSp(IConnectionManager<SqlConnection,SqlTransaction> db) : base(db) { }
        public SourcesDaoSp(IConnectionReaper db) : base(db) { }

        public List<IdDeno> List()
        {
            return ListIdDeno("SP_DOC_Fonti_LIST");
        }

        /// <param name="idtipo"></param>
        public List<IdDeno> List(decimal idtipo)
        {
            var lista = new List<IdDeno>();
            try
            {
         
                SqlCommand com = new SqlCommand("SP_DOC_Fonti_X_Tipo_LIST", Db.getConnection());
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.Add("@idGroup", SqlDbType.Decimal);
                com.Parameters.Add("@filter", SqlDbType.NVarChar);

                com.Parameters["@idGroup"].Value = idtipo;
                // The filter is always sent as NULL, so only the group id narrows the rows.
                com.Parameters["@filter"].Value = DBNull.Value;

                using SqlDataReader dr = com.ExecuteReader();

                while (dr.Read())
                {
                    // Id is parsed from its string form, so a NULL Id gives an empty string and
                    // decimal.Parse throws FormatException.
                    decimal Id = decimal.Parse(dr["Id"].ToString());
                    string Denominazione = dr["Denominazione"].ToString();
                    lista.Add(new IdDeno() { Id = Id, Denominazione = Denominazione });
                }

                dr.Close();

            }
            catch (SqlException)
            {
                // The exception is rethrown as is, so callers see the original SqlException and
                // stack trace.
                throw;
            }

            return lista;

          
        }

        /// <summary>
        /// Sources whose name contains Denominazione; a null name lists them all.
        /// </summary>
        public List<Fonte> List(String Denominazione)
        {
            var lista = new List<Fonte>();
            SqlCommand com = new SqlCommand("SP_DOC_Fonti_X_Denominazione_LIST", Db.getConnection());
            com.CommandType = CommandType.StoredProcedure;
            com.Parameters.Add("@Denominazione", SqlDbType.NVarChar);
            // The cast to object lets both sides of ?? share a type; a null name reaches the
            // procedure as SQL NULL.
            com.Parameters["@Denominazione"].Value = Denominazione ?? (object)DBNull.Value;
            using SqlDataReader dr = com.ExecuteReader();
            while (dr.Read())
            {
                // NULL descriptions and URLs become null, but a NULL Denominazione becomes an
                // empty string.
                lista.Add(new Fonte()
                {
                    Id = decimal.Parse(dr["Id"].ToString()),
                    Denominazione = dr["Denominazione"].ToString(),
                    Descrizione = dr["Descrizione"] != DBNull.Value ? dr["Descrizione"].ToString() : null,
                    WebSiteUrl = dr["Web_Site_Url"] != DBNull.Value ? dr["Web_Site_Url"].ToString() : null
                });
            }
            // The using declaration disposes the reader again when the method returns.
            dr.Close();
            return lista;
        }
    }
}
