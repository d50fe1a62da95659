using System;
using System.Data.SqlClient;
using System.Web.Configuration;
using It.Garvanex.Db.Model.Domain.Dao;

namespace It.Garvanex.Db.Model.Domain.Dao.DataLink
{
    /*
     * Classe che effettua la connessione diretta al DB, per le stored procedures
     */
    public class SimpleConnectionReaperSp : ConnectionReaperSp
    {
        private String connectionString;
        #region Costruttori 
        public SimpleConnectionReaperSp(String connectionstring)
        {
            connectionString = connectionstring;
        }
        /*Costruttore di default che assumiamo abbia quale connessione quella di default attualmente impostata */
        public SimpleConnectionReaperSp()
        {
            connectionString = null;
        }
        #endregion

        #region Implementazione AstractConnectionReaper

        public override void Open()
        {

            // With no explicit string, the "ConnectionString_Documentale" entry from the web
            // configuration is used; if that entry is missing, reading it throws.
            if (connectionString == null)
                setConnection(new SqlConnection(WebConfigurationManager.ConnectionStrings["ConnectionString_Documentale"].ToString()));
            else
                setConnection(new SqlConnection(connectionString));
            // Each Open creates a new SqlConnection and replaces any earlier one without closing
            // it, so Close should be called before opening again.
            getConnection().Open();
        }


        public override void Close()
        {
            if (getConnection() != null)
                getConnection().Close();
            // The reference is cleared so that BeginTransaction does nothing until Open is called
            // again.
            setConnection(null);
        }

        #endregion
    }
}
