/*
 * SQL Server DAO base that keeps the connection manager in Db, so subclasses can reach the shared
 * SqlConnection and SqlTransaction.
 */
using System.Data.SqlClient;
using System.Web.Configuration;
using It.Garvanex.Db.Model.Domain.Dao;

namespace It.Garvanex.Db.Model.Domain.Dao.StoredProcedure
{
    public class BaseDaoSp : BaseDao<SqlConnection, SqlTransaction>
    {
        private IConnectionManager<SqlConnection, SqlTransaction> db;
        public IConnectionManager<SqlConnection, SqlTransaction> Db
        {
            get { return db; } set { db = value; }
        }
        public BaseDaoSp(IConnectionManager<SqlConnection, SqlTransaction> reaper): base(reaper)
        {
            this.Db = reaper;
        }

        public BaseDaoSp(IConnectionReaper reaper)
            : base(reaper)
        {
            // The base constructor has already thrown ArgumentException unless reaper implements
            // this interface, so this cast cannot fail.
            this.Db = (IConnectionManager<SqlConnection, SqlTransaction>)reaper;
        }

    }
}
