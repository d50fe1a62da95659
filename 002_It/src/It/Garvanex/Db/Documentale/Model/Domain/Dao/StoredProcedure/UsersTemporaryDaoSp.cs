/*
 * Stores, looks up, lists and deletes temporary credentials tied to an intranet user, each through
 * one stored procedure. Writes and the single lookup run inside the transaction from Db, while
 * List runs on the connection alone. Every row is mapped by CompileUserTemporaryFromReader, so
 * every method that returns users fills the same fields, including the stored password text.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using System.Data.SqlClient;
using It.Garvanex.Helper.Dao.Sql;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;
using System.Data;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Holds no state of its own; each call builds and runs a fresh command on the connection
    /// supplied by Db.
    /// </summary>
    public class UsersTemporaryDaoSp : BaseDaoSp, IUsersTemporaryDao
    {
        #region Construct
        public UsersTemporaryDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db) : base(db) { }

        public UsersTemporaryDaoSp(IConnectionReaper db) : base(db) { }
        #endregion

        public decimal SaveOrUpdate(UserTemporary user)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_users_temporary_REG", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter idParam = cmd.Parameters.Add("@id", SqlDbType.Decimal);
            // InputOutput carries the caller's id in and the procedure's id back out through the
            // same parameter.
            idParam.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@password", SqlDbType.NVarChar);
            cmd.Parameters.Add("@id_user", SqlDbType.Decimal);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(user.Id);
            cmd.Parameters["@username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@password"].Value = DbValueConverter.getDbValueFromString(user.Password);
            // The owning user id uses the non-nullable converter, so user.User must be set before
            // saving.
            cmd.Parameters["@id_user"].Value = DbValueConverter.getDbValueFromDecimal(user.User.Id);

            // Execute
            cmd.ExecuteNonQuery();
            // The id is turned to text and parsed back into a decimal; if the procedure leaves @id
            // null, the parse throws.
            return Decimal.Parse(idParam.Value.ToString());
        }

        /// <summary>
        /// Sends id, username and password together, so the procedure can match the row by any of
        /// them; the result is the row count reported by ExecuteNonQuery.
        /// </summary>
        public int Delete(UserTemporary user)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_users_temporary_DEL", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id", SqlDbType.Decimal);
            cmd.Parameters.Add("@username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@password", SqlDbType.NVarChar);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(user.Id);
            cmd.Parameters["@username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@password"].Value = DbValueConverter.getDbValueFromString(user.Password);

            // Execute
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Looks one entry up by id, username and password and returns null when no row matches;
        /// this read is enlisted in the current transaction.
        /// </summary>
        public UserTemporary Get(UserTemporary user)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_users_temporary_VIS", this.Db.getConnection(), this.Db.getTransaction());

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id", SqlDbType.Decimal);
            cmd.Parameters.Add("@username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@password", SqlDbType.NVarChar);
            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(user.Id);
            cmd.Parameters["@username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@password"].Value = DbValueConverter.getDbValueFromString(user.Password);

            // Execute
            UserTemporary result = null;
            using SqlDataReader reader = cmd.ExecuteReader();
            // Only the first row is mapped; any further rows are ignored.
            if (reader.Read()) result = CompileUserTemporaryFromReader(reader);

            // Reader Close
            reader.Close();

            return result;
        }

        /// <summary>
        /// Restituisce la lista di user temporary dato il user.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public List<UserTemporary> List(UserTemporary user)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_users_temporary_LIST", this.Db.getConnection());

            // Lists every temporary entry for the owning user; user.User must be set, and an empty
            // list comes back when there are none.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@id_user", SqlDbType.Decimal);
            cmd.Parameters["@id_user"].Value = DbValueConverter.getDbValueFromDecimal(user.User.Id);

            // Execute
            List<UserTemporary> result = new List<UserTemporary>();
            using SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read()) result.Add(CompileUserTemporaryFromReader(reader));

            // Reader Close
            reader.Close();

            return result;
        }

        #region Helper
        /// <summary>
        /// Builds a new User holding only the id from "id_user", so other user fields stay unset.
        /// </summary>
        private UserTemporary CompileUserTemporaryFromReader(SqlDataReader reader)
        {
            UserTemporary user = new UserTemporary();

            user.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id");
            user.Username = DbValueConverter.getDbValueToString(reader, "username");
            user.Password = DbValueConverter.getDbValueToString(reader, "password");

            user.User = new User();
            user.User.Id = DbValueConverter.getDbValueToDecimal(reader, "id_user");

            // Creation uses the non-nullable date helper, so "date_creation" is expected on every
            // row.
            user.Creation = DbValueConverter.getDbValueToDateTime(reader, "date_creation");

            return user;
        }
        #endregion
    }
}
