/*
 * Holds a SQL Server connection. Subclasses supply Open and Close, while this class keeps the
 * SqlConnection and SqlTransaction that DAOs read through IConnectionManager, and begins, commits
 * or rolls back transactions on that connection.
 */
using System.Data.SqlClient;
using System.Web.Configuration;
using It.Garvanex.Db.Model.Domain.Dao;

namespace It.Garvanex.Db.Model.Domain.Dao.DataLink
{
    public abstract class ConnectionReaperSp : IConnectionReaper,IConnectionManager<SqlConnection, SqlTransaction>
    {
        private SqlConnection connection;
        public SqlTransaction transaction;

        #region IConnectionReaper Members

        public abstract void Open();

        public abstract void Close();

        #endregion

        #region #################  METODI DA IMPLEMENTARE PER MEF ###############

        public void setConnection(SqlConnection db)
        {
            connection = db;
        }

        public SqlConnection getConnection()
        {
            return connection;
        }

        public void setTransaction(SqlTransaction db)
        {
            transaction = db;
        }

        public SqlTransaction getTransaction()
        {
            return transaction;
        }
        #endregion

        /// <summary>
        /// Does nothing while no connection is set, so Open must run first; the new transaction
        /// replaces any stored one.
        /// </summary>
        public void BeginTransaction()
        {
            if(connection != null)
                setTransaction(getConnection().BeginTransaction());
        }

        public void CommitTransaction()
        {
            if(transaction != null)
                transaction.Commit();
            // Cleared even when no transaction existed, so a later Commit or Rollback without a
            // new BeginTransaction does nothing.
            transaction = null;
        }

        public void RollBackTransaction()
        {
            if(transaction != null)
                transaction.Rollback();
            transaction = null;
        }


    }
}
