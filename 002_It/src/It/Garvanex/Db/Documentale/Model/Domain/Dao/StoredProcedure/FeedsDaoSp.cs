/*
 * Reads and stores a Feed for an auth resource, each through one stored procedure. Get returns at
 * most one Feed and null when nothing matches; it takes Res from the passed resource rather than
 * from the row. Save runs in the base class transaction and returns the key reported back through
 * @id.
 */
using System;
using System.Data.SqlClient;
using It.Garvanex.Db.Model.Domain.Dao;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Documentale.Model.Domain.Msg;
using System.Data;
using It.Garvanex.Helper.Dao.Sql;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    public class FeedsDaoSp : BaseDaoSp, IFeedsDao
    {
        #region Constructors

        public FeedsDaoSp(IConnectionManager<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlTransaction> db)
            : base(db)
        {
        }

        public FeedsDaoSp(IConnectionReaper db)
            : base(db)
        {
        }

        #endregion


        #region IFeedsDao Members

        public Feed Get(Intranet.Model.Domain.Auth.Resource res)
        {
            SqlCommand command = null;

            // Only the connection is given here, while Save also attaches the current transaction.
            command = new SqlCommand("SP_Feed_ByResId_VIS", Db.getConnection());		
            command.Parameters.Add("@resource_id", SqlDbType.NVarChar);		
            // res.Id is assigned without the converter, and res must be non-null.
            command.Parameters["@resource_id"].Value = res.Id;		
            command.CommandType = CommandType.StoredProcedure;

            using SqlDataReader reader = command.ExecuteReader();

            Feed demo = null;

            if (reader.Read())
            {
                demo = new Feed()
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                    Res = res.Id,
                    Feeds = DbValueConverter.getDbValueToString(reader, "feeds")
                };
            }

            reader.Close();

            return demo;
        }

        public decimal Save(Feed feed)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_Feed_REG", Db.getConnection(), Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            // input/output
            SqlParameter p = command.Parameters.Add("@id", SqlDbType.Decimal);
            p.Direction = ParameterDirection.InputOutput;

            // input
            command.Parameters.Add("@resource_id", SqlDbType.Decimal);
            command.Parameters.Add("@feeds", SqlDbType.NVarChar);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(feed.Id);

            command.Parameters["@resource_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(feed.Res);

            command.Parameters["@feeds"].Value = DbValueConverter.getDbValueFromString(feed.Feeds);

            command.ExecuteNonQuery();

            // Returns the key parsed from the output parameter's text, so 5 gives 5m. feed.Id
            // itself is not updated.
            return decimal.Parse(p.Value.ToString());
        }

        #endregion
    }
}
