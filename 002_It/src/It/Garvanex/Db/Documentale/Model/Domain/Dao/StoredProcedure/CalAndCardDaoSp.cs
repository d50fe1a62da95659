/*
 * Reads and writes CalAndCard rows, each holding a user key, a server id, a username and a
 * password, through stored procedures. Two Get overloads look up one row either by its own key or
 * by a user's key, and FindAndList filters by user and username. All three share one row mapper
 * that adds the password only when asked: the single-row lookups ask, the list does not.
 * SaveOrUpdate and Delete run inside the base class transaction. SaveOrUpdate returns the key from
 * @id without writing it onto the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Documentale.Model.Domain.Agenda;
using System.Data;
using It.Garvanex.Helper.Dao.Sql;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    public class CalAndCardDaoSp : BaseDaoSp, ICalAndCardDao
    {
        #region Constructors

        public CalAndCardDaoSp(IConnectionManager<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlTransaction> db) : base(db)
        {
        }

        public CalAndCardDaoSp(IConnectionReaper db) : base(db)
        {
        }

        #endregion

        #region Get

        /// <summary>
        /// Retrieves a calendar by its id
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public CalAndCard Get(CalAndCard c)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_ById_VIS", Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@calandcard_id", SqlDbType.Decimal);
            command.Parameters["@calandcard_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.Id);

            using SqlDataReader reader = command.ExecuteReader();

            CalAndCard calendar = null;

            // Only the first row is mapped. When no row comes back, the result stays null.
            if (reader.Read())
            {
                calendar = CompileCalendarFromReader(reader, true);
            }

            reader.Close();

            return calendar;
        }

        /// <summary>
        /// Retrieves a calendar by user
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public CalAndCard Get(Intranet.Model.Domain.Auth.User u)
        {
            SqlCommand command = null;

            // Looks up by the user's key. If several rows came back, only the first would be
            // returned.
            command = new SqlCommand("SP_CalAndCard_ByUserId_VIS", Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@user_id", SqlDbType.Decimal);
            command.Parameters["@user_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(u.Id);

            using SqlDataReader reader = command.ExecuteReader();

            CalAndCard calendar = null;

            if (reader.Read())
            {
                calendar = CompileCalendarFromReader(reader, true);
            }

            reader.Close();

            return calendar;
        }

        /// <summary>
        /// Compile a calendar from a reader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private CalAndCard CompileCalendarFromReader(SqlDataReader reader, bool withsecuritydata)
        {
            // User is a stub that carries only its key. The user and serverid columns are read as
            // non-nullable decimals, while id may be null.
            CalAndCard calendar = new CalAndCard()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                User =new Intranet.Model.Domain.Auth.User(){ Id = DbValueConverter.getDbValueToDecimal(reader, "user") },
                Username = DbValueConverter.getDbValueToString(reader, "username"),
                ServerId = DbValueConverter.getDbValueToDecimal(reader, "serverid")
            };

            // Password is filled only for the two single-row Get calls, which pass true.
            // FindAndList passes false, so listed items keep Password unset.
            if(withsecuritydata)
                calendar.Password = DbValueConverter.getDbValueToString(reader, "password");

            return calendar;
        }

        #endregion

        #region Insert

        /// <summary>
        /// Insert a calendar and returns the id
        /// </summary> 
        /// <param name="c"></param>
        /// <returns></returns>
        public decimal SaveOrUpdate(CalAndCard c)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_REG", Db.getConnection(), Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            // input/output
            SqlParameter p = command.Parameters.Add("@id", SqlDbType.Decimal);
            // InputOutput lets the key set by the procedure be read back from p after execution.
            p.Direction = ParameterDirection.InputOutput;

            // input
            command.Parameters.Add("@user", SqlDbType.Decimal);
            command.Parameters.Add("@serverid", SqlDbType.Decimal);
            command.Parameters.Add("@username", SqlDbType.NVarChar);
            command.Parameters.Add("@password", SqlDbType.NVarChar);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.Id);

            // User must be non-null because its Id is read without a check.
            command.Parameters["@user"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.User.Id);
            command.Parameters["@serverid"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.ServerId);
            command.Parameters["@username"].Value = DbValueConverter.getDbValueFromString(c.Username);
            command.Parameters["@password"].Value = DbValueConverter.getDbValueFromString(c.Password);

            command.ExecuteNonQuery();


            // The key comes back through @id and is parsed from its text: 8 becomes "8", then 8m.
            // The argument's Id is left unchanged, so callers must keep the return value.
            return decimal.Parse(p.Value.ToString());
        }

        #endregion

        #region Delete

        /// <summary>
        /// Delete a calendar
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public decimal Delete(CalAndCard c)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_DEL", Db.getConnection(), Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            // input
            command.Parameters.Add("@id", SqlDbType.Decimal);
            command.Parameters["@id"].Value = c.Id;

            // Returns the affected-row count from ExecuteNonQuery, as a decimal.
            return command.ExecuteNonQuery();
        }

        #endregion

        #region Find

        /// <summary>
        /// Searches a calendar by a custom calendar
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<CalAndCard> FindAndList(CalAndCard demo)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_LIST", Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@user", SqlDbType.Decimal);
            command.Parameters.Add("@username", SqlDbType.NVarChar);
            // User must be set even when filtering by username alone, because its Id is read
            // directly. How a null key or name narrows the search is left to the procedure.
            command.Parameters["@user"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.User.Id);
            command.Parameters["@username"].Value = DbValueConverter.getDbValueFromString(demo.Username);

            using SqlDataReader reader = command.ExecuteReader();

            List<CalAndCard> listDemo = new List<CalAndCard>();

            while (reader.Read())
            {
                CalAndCard item = CompileCalendarFromReader(reader, false);
                listDemo.Add(item);
            }

            reader.Close();

            return listDemo;
        }

        #endregion
    }
}
