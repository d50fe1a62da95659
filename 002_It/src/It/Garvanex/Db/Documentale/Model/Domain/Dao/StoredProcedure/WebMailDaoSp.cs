/*
 * Keeps mailbox settings (address, IMAP host, port, SSL flag and password) per user and resource
 * through stored procedures. Single lookups by id or by user and resource map rows with the
 * password, while both list methods leave it unread. SaveOrUpdate and Delete run inside Db's
 * transaction; the lookups and lists use the connection alone. All reads go through
 * CompileWebMailFromReader, whose secure flag decides whether the Password column is copied.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using System.Data.SqlClient;
using It.Garvanex.Helper.Dao.Sql;
using It.Garvanex.Db.Documentale.Model.Domain.WebMails;
using System.Data;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Holds no state of its own; each method creates its own command on the connection from Db.
    /// </summary>
    public class WebMailDaoSp : BaseDaoSp, IWebMailDao
    {
        #region Construct
        public WebMailDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db) : base(db) { }

        public WebMailDaoSp(IConnectionReaper db) : base(db) { }
        #endregion


        /// <summary>
        /// Restituisce la casella Email dato il suo id.
        /// </summary>
        /// <param name="wm">Campo Id impostato.</param>
        /// <returns></returns>
        public WebMail Get(WebMail wm)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_WebMail_ById_VIS", this.Db.getConnection());

            // Reads one mailbox by id only; wm.Id must be set for a match, and null comes back
            // when no row is returned.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@WebMail_Id", SqlDbType.Decimal);
            cmd.Parameters["@WebMail_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(wm.Id);

            WebMail webMail = null;
            using SqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                // secure is true here, so the returned object carries the stored password for use
                // in connecting.
                webMail = CompileWebMailFromReader(reader, true);
            }

            // Reader Close
            reader.Close();

            return webMail;
        }

        /// <summary>
        /// Get
        /// </summary>
        /// <param name="res"></param>
        /// <param name="usr"></param>
        /// <returns></returns>
        public WebMail Get(Intranet.Model.Domain.Auth.Resource res, Intranet.Model.Domain.Auth.User usr)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_WebMail_VIS", this.Db.getConnection());

            // Looks the mailbox up by the pair of user and resource ids; either may be null, and
            // the procedure decides how a null is matched.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@User_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters["@User_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(usr.Id);
            cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(res.Id);

            WebMail webMail = null;
            using SqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                webMail = CompileWebMailFromReader(reader, true);
            }

            // Reader Close
            reader.Close();

            return webMail;
        }

        /// <summary>
        /// Salva o modifica un WebMail.
        /// </summary>
        /// <param name="wm"></param>
        /// <returns></returns>
        public decimal SaveOrUpdate(WebMail wm)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_WebMail_REG", this.Db.getConnection(), this.Db.getTransaction());

            // Inserts or updates one mailbox and returns the id the procedure leaves in @Id,
            // without writing it back into wm.
            cmd.CommandType = CommandType.StoredProcedure;

            // InputOutput lets a null or existing id go in and the stored id come back in the same
            // parameter.
            SqlParameter idParam = cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            idParam.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@User", SqlDbType.Decimal);
            cmd.Parameters.Add("@Resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@Email", SqlDbType.NVarChar);

            cmd.Parameters.Add("@Password", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Imap", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Port", SqlDbType.Int);
            cmd.Parameters.Add("@SSL", SqlDbType.Bit);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(wm.Id);
            // User and Resource must both be set on wm, since their Id properties are read; either
            // id may itself be null.
            cmd.Parameters["@User"].Value = DbValueConverter.getDbValueFromDecimalNullable(wm.User.Id);
            cmd.Parameters["@Resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(wm.Resource.Id);
            cmd.Parameters["@Email"].Value = DbValueConverter.getDbValueFromString(wm.Email);

            cmd.Parameters["@Password"].Value = DbValueConverter.getDbValueFromString(wm.Password);
            cmd.Parameters["@Imap"].Value = DbValueConverter.getDbValueFromString(wm.Imap);
            cmd.Parameters["@Port"].Value = DbValueConverter.getDbValueFromIntNullable(wm.Port);
            // The bool is assigned directly to the Bit parameter rather than through
            // DbValueConverter.
            cmd.Parameters["@SSL"].Value = wm.SSL;

            // Execute
            cmd.ExecuteNonQuery();
            // The returned id is parsed from its text form; a null left in @Id makes the parse
            // throw.
            return Decimal.Parse(idParam.Value.ToString());
        }

        /// <summary>
        /// Elimina un WebMail individuato tramite il campo Id.
        /// </summary>
        /// <param name="wm"></param>
        /// <returns></returns>
        public decimal Delete(WebMail wm)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_WebMail_DEL", this.Db.getConnection(), this.Db.getTransaction());

            // Deletes by Id alone; the value is assigned unconverted, so wm.Id must hold a value.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            // The int count from ExecuteNonQuery is widened to the decimal return type.
            cmd.Parameters["@Id"].Value = wm.Id;

            // Execute
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Search a WebMail criteria elements.
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<WebMail> FindAndList(WebMail demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_WebMail_LIST", this.Db.getConnection());

            // Filters by user, resource and email text; the user id uses the non-nullable
            // converter, so demo.User must hold an id while resource and email may be null.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@User", SqlDbType.Decimal);
            cmd.Parameters.Add("@Resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@WebMail", SqlDbType.NVarChar);
            cmd.Parameters["@User"].Value = DbValueConverter.getDbValueFromDecimal(demo.User.Id);
            cmd.Parameters["@Resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
            cmd.Parameters["@WebMail"].Value = DbValueConverter.getDbValueFromString(demo.Email);

            using SqlDataReader reader = cmd.ExecuteReader();

            List<WebMail> webMailList = new List<WebMail>();
            while (reader.Read())
            {
                // Compile WebMail Lite
                WebMail wm = CompileWebMailFromReader(reader, false);

                webMailList.Add(wm);
            }
            reader.Close();

            return webMailList;
        }

        /// <summary>
        /// Search a WebMail criteria elements.
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<WebMail> FindAndListExtendedToResource(WebMail demo)
        {
            // Instantiate Command
            SqlCommand cmd = new SqlCommand("SP_WebMail_WithResources_LIST", this.Db.getConnection());

            // Like FindAndList but without the email filter, and the procedure also returns
            // resource columns that are copied onto each result.
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@User", SqlDbType.Decimal);
            cmd.Parameters.Add("@Resource", SqlDbType.Decimal);
            cmd.Parameters["@User"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.User.Id);
            cmd.Parameters["@Resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);

            using SqlDataReader reader = cmd.ExecuteReader();

            List<WebMail> webMailList = new List<WebMail>();
            while (reader.Read())
            {
                // Compile WebMail Lite
                WebMail wm = CompileWebMailFromReader(reader, false);
                // Name and Description come from the joined resource columns and are set on the
                // Resource object built by CompileWebMailFromReader.
                wm.Resource.Name = DbValueConverter.getDbValueToString(reader, "Name");
                wm.Resource.Description = DbValueConverter.getDbValueToString(reader, "Description");

                webMailList.Add(wm);
            }
            reader.Close();

            return webMailList;
        }

        #region Helpers
        /// <summary>
        /// Maps one row; User and Resource are new objects holding only their ids, and Password is
        /// read only when secure is true, so the list methods leave it unset.
        /// </summary>
        private WebMail CompileWebMailFromReader(SqlDataReader reader, bool secure)
        {
            WebMail wm = new WebMail();
            wm.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id");
            wm.User = new Intranet.Model.Domain.Auth.User();
            wm.User.Id = DbValueConverter.getDbValueToDecimal(reader, "User");
            wm.Resource = new Intranet.Model.Domain.Auth.Resource();
            wm.Resource.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Resource");
            wm.Email = DbValueConverter.getDbValueToString(reader, "Email");
            wm.Imap = DbValueConverter.getDbValueToString(reader, "Imap");
            wm.Port = DbValueConverter.getDbValueToIntNullable(reader, "Port");
            wm.SSL = DbValueConverter.getDbValueToBoolean(reader, "SSL");
            if (secure)
                wm.Password = DbValueConverter.getDbValueToString(reader, "Password");

            return wm;
        }
        #endregion Helpers
    }
}
