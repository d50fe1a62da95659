/*
 * Maps user-account operations onto SQL Server stored procedures. Each public method builds its
 * own SqlCommand of type StoredProcedure, binds typed parameters taken from a User or from plain
 * arguments, and runs it on the connection that the base class exposes through Db. Every write,
 * and the paged list and online-count queries, also attaches Db's current transaction, while the
 * single-user and by-username lookups attach only the connection. Every query that builds User
 * objects goes through CompileUserFromReader, and the two failure-counter updates share
 * UpdateFailureCounter. Results come back as affected-row counts, booleans, a scalar string,
 * single users or paged lists.
 */
using System;
using System.Collections.Generic;
using It.Garvanex.Db.Model.Domain.Dao;
using Intranet.Model.Domain.Auth;
using System.Data.SqlClient;
using System.Data;
using It.Garvanex.Helper.Dao.Sql;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.ZoneGeografiche;

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Declares no fields of its own. Each call creates and configures a fresh command, so the only
    /// thing shared between calls is the Db handle held by BaseDaoSp.
    /// </summary>
    public class UsersDaoSp : BaseDaoSp,IUsersDao
    {
        #region Constructor
        /// <summary>
        /// Both constructors only pass their connection source to BaseDaoSp. The methods below
        /// reach it solely through Db.getConnection and Db.getTransaction.
        /// </summary>
        public UsersDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db) : base(db) { }
        public UsersDaoSp(IConnectionReaper db) : base(db) { }
        #endregion

        /// <summary>
        /// Sends the username with both the old and the new password and returns whatever the
        /// procedure yields as its first column of its first row, converted to text. Interpreting
        /// that text is left to the caller.
        /// </summary>
        public string ChangePassword(string username, string oldPwd, string newPwd)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTH_ChangePassword");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Password", SqlDbType.NVarChar);
            cmd.Parameters.Add("@NewPassword", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = username;
            cmd.Parameters["@Password"].Value = oldPwd;
            cmd.Parameters["@NewPassword"].Value = newPwd;
            cmd.Connection = Db.getConnection();
            cmd.Transaction = Db.getTransaction();
            
            // ExecuteScalar returns null when the procedure produces no rows, so ToString then
            // throws NullReferenceException. A DBNull result becomes an empty string instead.
            return cmd.ExecuteScalar().ToString();
        }

        /// <summary>
        /// Unlike the three-argument overload, this sends no current password, only the username
        /// and the new value. Success is judged purely by the affected-row count.
        /// </summary>
        public bool ChangePassword(string username, string newPwd)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UserPassword_REG");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@NewPassword", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = username;
            cmd.Parameters["@NewPassword"].Value = newPwd;
            cmd.Connection = Db.getConnection();
            cmd.Transaction = Db.getTransaction();

            int rowsAffected = cmd.ExecuteNonQuery();
            // Any positive count gives true. A procedure that suppresses row counts makes
            // ExecuteNonQuery return -1, which reads here as false even if the update ran.
            if (rowsAffected > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Takes the username, the current password, the new question and the new answer from one
        /// User object. The values go to the parameters without passing through DbValueConverter,
        /// unlike most other methods in this class.
        /// </summary>
        public bool ChangeQuestionAndAnswer(User newsecuritydata)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UserQuestionAndAnswer_UPD");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Password", SqlDbType.NVarChar);
            cmd.Parameters.Add("@NewQuestion", SqlDbType.NVarChar);
            cmd.Parameters.Add("@NewAnswer", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = newsecuritydata.Username;
            cmd.Parameters["@Password"].Value = newsecuritydata.Password;
            cmd.Parameters["@NewQuestion"].Value = newsecuritydata.Question;
            cmd.Parameters["@NewAnswer"].Value = newsecuritydata.Answer;
            cmd.Connection = Db.getConnection();
            cmd.Transaction = Db.getTransaction();

            int rowsAffected = cmd.ExecuteNonQuery();
            // Same rule as the two-argument ChangePassword: true only for a positive affected-row
            // count.
            if (rowsAffected > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes the caller's already-computed password attempt count and window start. This
        /// method does not increment or reset anything itself.
        /// </summary>
        public int UpdatePasswordFailureCounter(User demo)
        {
            return UpdateFailureCounter("SP_AUTHENTICATION_UserPasswordFailure_UPD", demo.Username, demo.FailurePasswordAttempt, demo.FailurePasswordAttemptWindowStart);
        }

        public int UpdateAnswerFailureCounter(User demo)
        {
            // Same as the password variant but with the answer-attempt fields and procedure. The
            // difference between the two lives only in these arguments.
            return UpdateFailureCounter("SP_AUTHENTICATION_UserAnswerFailure_UPD", demo.Username, demo.FailureAnswerAttempt, demo.FailureAnswerAttemptWindowStart);
        }

        public int Update(User user)
        {
            // Runs exactly the same command as Create, including writing the @Id value that comes
            // back onto user.Id. A change to Create therefore changes Update too.
            return Create(user);
        }

        public int Create(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_Users_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            // @Id is InputOutput: user.Id is sent in and the value the procedure leaves in the
            // parameter is read back after execution.
            SqlParameter outputParam = cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            outputParam.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@CF", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Email", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Password", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Question", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Answer", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Comment", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Disabled", SqlDbType.Bit);
            cmd.Parameters.Add("@Approved", SqlDbType.Bit);
            cmd.Parameters.Add("@Disable_Username_Change", SqlDbType.Bit);
            cmd.Parameters.Add("@Last_Username_Change", SqlDbType.DateTime);

            //imposto i valori
            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimal(user.Id);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@CF"].Value = DbValueConverter.getDbValueFromString(user.FiscalCode);
            cmd.Parameters["@Email"].Value = DbValueConverter.getDbValueFromString(user.Email);
            // Password and Answer are the only fields converted with the extra true argument.
            // Question and Comment use the plain overload.
            cmd.Parameters["@Password"].Value = DbValueConverter.getDbValueFromString(user.Password, true);
            cmd.Parameters["@Question"].Value = DbValueConverter.getDbValueFromString(user.Question);
            cmd.Parameters["@Answer"].Value = DbValueConverter.getDbValueFromString(user.Answer,true);
            cmd.Parameters["@Comment"].Value = DbValueConverter.getDbValueFromString(user.Comment);
            // The three flags are assigned directly as bools and never become DBNull.
            cmd.Parameters["@Disabled"].Value = user.Disabled;
            cmd.Parameters["@Approved"].Value = user.Approved;
            cmd.Parameters["@Disable_Username_Change"].Value = user.DisableUsernameChange;
            cmd.Parameters["@Last_Username_Change"].Value = DbValueConverter.getDbValueFromDateTimeNullable(user.LastUsernameChange);

            // The output parameter's value is only readable once ExecuteNonQuery has finished, so
            // the Id assignment must stay after this call.
            int rowsAffected = cmd.ExecuteNonQuery();
            // The value round-trips through text: an Id of 42 comes back as "42" and parses to
            // 42m. If the procedure leaves DBNull, ToString gives "" and decimal.Parse throws
            // FormatException after the write has already run.
            user.Id = decimal.Parse(outputParam.Value.ToString());

            // The new Id is only on user.Id.
            return rowsAffected;
        }

        /// <summary>
        /// Identifies the account by Username alone; every other field of the User is ignored.
        /// Returns the affected-row count.
        /// </summary>
        public int Delete(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_ACL_Users_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = user.Username;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Keyed only by Username. Any lockout timestamp is left to the procedure, since none is
        /// sent from here.
        /// </summary>
        public int Lock(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UserLock_UPD", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = user.Username;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Mirror of Lock: same single Username parameter, different procedure, count returned.
        /// </summary>
        public int UnLock(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UserUnLock_UPD", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = user.Username;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sends user.LastActivity exactly as set on the object, so the caller must stamp the time
        /// before calling.
        /// </summary>
        public int UpdateLastActivity(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UserLastActivity_UPD", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@DateActivity", SqlDbType.DateTime);
            cmd.Parameters["@Username"].Value = user.Username;
            cmd.Parameters["@DateActivity"].Value = user.LastActivity;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Like UpdateLastActivity, the login time comes from user.LastLogin rather than being
        /// generated here.
        /// </summary>
        public int UpdateLastLogin(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UserLastLogin_UPD", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@DateLogin", SqlDbType.DateTime);
            cmd.Parameters["@Username"].Value = user.Username;
            cmd.Parameters["@DateLogin"].Value = user.LastLogin;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns every row the procedure yields, each built without password and answer, and an
        /// empty list when there are none. No transaction is attached to this command.
        /// </summary>
        public List<User> ListByUsername(string username)
        {
            SqlCommand cmd = new SqlCommand("SP_ACL_Users_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(username);

            using SqlDataReader reader = cmd.ExecuteReader();
            List<User> list = new List<User>();
            // No paging cap here, unlike FindAndList and SearchAndList: all rows are materialised.
            while (reader.Read())
            {
                User demo = CompileUserFromReader(reader, false);
                list.Add(demo);
            }
            reader.Close();

            return list;
        }

        /// <summary>
        /// Filters on username, fiscal code, email, first and last name, and asks the procedure for
        /// the startIndex to endIndex window. The total count comes back through the RowNumber
        /// column rather than an output parameter.
        /// </summary>
        public List<User> FindAndList(User demo, int startIndex, int endIndex, out int totalRecords)
        {
            // Stays 0 when the procedure returns no rows, because only the first row sets it.
            totalRecords = 0;

            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_Users_LIST", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Cf", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Email", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Nome", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Cognome", SqlDbType.NVarChar);
            //Paging
            cmd.Parameters.Add("@StartIndex", SqlDbType.Int);
            cmd.Parameters.Add("@EndIndex", SqlDbType.Int);

            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(demo.Username);
            cmd.Parameters["@Cf"].Value = DbValueConverter.getDbValueFromString(demo.FiscalCode);
            cmd.Parameters["@Email"].Value = DbValueConverter.getDbValueFromString(demo.Email);
            cmd.Parameters["@Nome"].Value = DbValueConverter.getDbValueFromString(demo.DatiAnagrafici.Nome);
            cmd.Parameters["@Cognome"].Value = DbValueConverter.getDbValueFromString(demo.DatiAnagrafici.Cognome);
            cmd.Parameters["@StartIndex"].Value = startIndex;
            cmd.Parameters["@EndIndex"].Value = endIndex;

            

            using SqlDataReader reader = cmd.ExecuteReader();//per la stored di database devo usare executereader visto che la stored restituisce un set di record.
            List<User> list = new List<User>();
            //Paging
            int pageSize = endIndex - startIndex;
            int count = 0;
            while (reader.Read())
            {
                if (count == 0)
                {
                    // Only the first row's RowNumber is used as the total. int.Parse throws
                    // FormatException if that column is DBNull, since its text is then empty.
                    totalRecords = int.Parse(reader["RowNumber"].ToString());
                }

                // Rows past pageSize are still counted and skipped, so the reader is drained
                // before Close.
                if (count < pageSize)
                {
                    User demo_ = CompileUserFromReader(reader, false);
                    list.Add(demo_);
                }
                count++;
            }
            reader.Close();

            return list;
        }

        /// <summary>
        /// Same parameters, paging and RowNumber handling as FindAndList; only the procedure name
        /// differs. The two loops must be kept in step when either changes.
        /// </summary>
        public List<User> SearchAndList(User demo,int startIndex,int endIndex,out int totalRecords)
        {
            totalRecords = 0;

            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_Users_FIND", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Cf", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Email", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Nome", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Cognome", SqlDbType.NVarChar);
            //Paging
            cmd.Parameters.Add("@StartIndex", SqlDbType.Int);
            cmd.Parameters.Add("@EndIndex", SqlDbType.Int);

            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(demo.Username);
            cmd.Parameters["@Cf"].Value = DbValueConverter.getDbValueFromString(demo.FiscalCode);
            cmd.Parameters["@Email"].Value = DbValueConverter.getDbValueFromString(demo.Email);
            cmd.Parameters["@Nome"].Value = DbValueConverter.getDbValueFromString(demo.DatiAnagrafici.Nome);
            cmd.Parameters["@Cognome"].Value = DbValueConverter.getDbValueFromString(demo.DatiAnagrafici.Cognome);
            cmd.Parameters["@StartIndex"].Value = startIndex;
            cmd.Parameters["@EndIndex"].Value = endIndex;

            using SqlDataReader reader = cmd.ExecuteReader();//per la stored di database devo usare executereader visto che la stored restituisce un set di record.
            List<User> list = new List<User>();
            //Paging
            int pageSize = endIndex - startIndex;             
            int count = 0;
            while (reader.Read())
            {
                if (count == 0)
                {
                    // As in FindAndList, the first row's RowNumber supplies totalRecords, and
                    // DBNull there makes int.Parse throw.
                    totalRecords = int.Parse(reader["RowNumber"].ToString());
                }

                if (count < pageSize)
                {
                    User demo_ = CompileUserFromReader(reader, false);
                    list.Add(demo_);
                }
                count++;
            }
            reader.Close();

            return list;
        }

        public int GetOnLineUser(DateTime lastactivity)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UsersOnline");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@DateToCheck", SqlDbType.DateTime);
            cmd.Parameters["@DateToCheck"].Value = lastactivity;
            cmd.Connection = Db.getConnection();
            cmd.Transaction = Db.getTransaction();

            using SqlDataReader reader = cmd.ExecuteReader();
            int count=0;
            // Only the first row's Online column is read. No row leaves the result at 0.
            if (reader.Read())
            {
                count = int.Parse(reader["Online"].ToString());
            }
            reader.Close();

            return count;
        }

        /// <summary>
        /// Sends Id, Username, CF and Email together and builds a User from the first matching row
        /// only, without password and answer. Returns null when nothing matches.
        /// </summary>
        public User Get(User demo)
        {
            // Only the connection is attached, not Db.getTransaction. SqlClient refuses a command
            // without its transaction while a local transaction is pending on the connection, so
            // callers must not have one open.
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_Users_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@CF", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Email", SqlDbType.NVarChar);

            cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimal(demo.Id);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(demo.Username);
            cmd.Parameters["@CF"].Value = DbValueConverter.getDbValueFromString(demo.FiscalCode);
            cmd.Parameters["@Email"].Value = DbValueConverter.getDbValueFromString(demo.Email);

            using SqlDataReader reader = cmd.ExecuteReader();
            User user = null;
            if (reader.Read())
            {
                user = CompileUserFromReader(reader, false);
            }
            reader.Close();

            return user;
        }

        /// <summary>
        /// Fills Id, Username, Email and FiscalCode onto the caller's own demo object and returns
        /// that same instance. When no row matches, demo comes back untouched, so a null return
        /// never signals "not found".
        /// </summary>
        public User GetOnlyRelationalData(User demo)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UsersOnlyRelationalData_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@CF", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Email", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(demo.Username);
            cmd.Parameters["@CF"].Value = DbValueConverter.getDbValueFromString(demo.FiscalCode);
            cmd.Parameters["@Email"].Value = DbValueConverter.getDbValueFromString(demo.Email);


            using SqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                demo.Id = DbValueConverter.getDbValueToDecimal(reader,"Id");
                // A DBNull column turns into an empty string through ToString, overwriting
                // whatever value demo held.
                demo.Username = reader["Username"].ToString();
                demo.Email = reader["Email"].ToString();
                demo.FiscalCode = reader["CF"].ToString();
            }
            reader.Close();

            return demo;
        }

        /// <summary>
        /// Looks up by Username only and builds the User with withsecuritydata true, so Password
        /// and Answer are filled in from the row. Returns null when no row comes back.
        /// </summary>
        public User GetWithSecurityData(User demo)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UsersWithSecurityData_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(demo.Username);

            using SqlDataReader reader = cmd.ExecuteReader();
            User user = null;
            if (reader.Read())
            {
                user = CompileUserFromReader(reader, true);
            }
            reader.Close();

            return user;
        }

        /// <summary>
        /// Sends the username and the supplied answer. A returned row is compiled with security
        /// data, so the result includes the stored password and answer; null means no row.
        /// </summary>
        public User GetByUsernameAndAnswer(User demo)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHENTICATION_UsersRetrievePassword_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Answer", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(demo.Username);
            cmd.Parameters["@Answer"].Value = DbValueConverter.getDbValueFromString(demo.Answer);

            using SqlDataReader reader = cmd.ExecuteReader();
            User user = null;
            if (reader.Read())
            {
                user = CompileUserFromReader(reader, true);
            }
            reader.Close();

            return user;
        }

        /// <summary>
        /// Username goes through DbValueConverter, but the three Ids are bound raw. Returns the
        /// affected-row count.
        /// </summary>
        public int SaveZonePreference(Resource res, Module mod, User user, ZonaGeografica zona)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Zone_Preference_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Zone_Id", SqlDbType.Decimal);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Zone_Id"].Value = zona.Id;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Same four parameters as SaveZonePreference, sent to the matching delete procedure.
        /// </summary>
        public int DelZonePreference(Resource res, Module mod, User user, ZonaGeografica zona)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Zone_Preference_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Zone_Id", SqlDbType.Decimal);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Zone_Id"].Value = zona.Id;

            return cmd.ExecuteNonQuery();
        }

        public int SaveCategoryPreference(Resource res, Module mod, User user, Categoria cat)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Category_Preference_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Category_Id", SqlDbType.Decimal);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Category_Id"].Value = cat.Id;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Category counterpart of DelZonePreference.
        /// </summary>
        public int DelCategoryPreference(Resource res, Module mod, User user, Categoria cat)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Category_Preference_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Category_Id", SqlDbType.Decimal);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Category_Id"].Value = cat.Id;

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Keyed by Username only; returns the affected-row count.
        /// </summary>
        public int DelProfile(User user)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Profile_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);

            return cmd.ExecuteNonQuery();
        }
        #region Private
        /// <summary>
        /// Reads the reader's current row, so the caller must already have advanced it with Read.
        /// The row must carry every column named below. Password and Answer are read only when
        /// withsecuritydata is true and are otherwise set to "", so shapes without those two
        /// columns still work in the false case.
        /// </summary>
        private User CompileUserFromReader(SqlDataReader reader, bool withsecuritydata)
        {
            // Disabled is parsed from text with bool.Parse. A bit column yields "True" or "False",
            // but DBNull yields "" and throws FormatException, whereas Approved and
            // DisableUsernameChange go through the converter. CF is read twice: once for
            // FiscalCode and once as the third argument to the Anagrafica constructor.
            User demo = new User() { Id = DbValueConverter.getDbValueToDecimal(reader, "Id"),
                                     Username = reader["Username"].ToString(),
                                     Password = withsecuritydata ? reader["Password"].ToString() : "",
                                     Email = reader["Email"].ToString(),
                                     FiscalCode = reader["CF"].ToString(),
                                     Question = reader["Question"].ToString(),
                                     Answer = withsecuritydata ? reader["Answer"].ToString() : "",
                                     Disabled = bool.Parse(reader["Disabled"].ToString()),
                                     Approved = DbValueConverter.getDbValueToBoolean(reader, "Approved"),
                                     DisableUsernameChange = DbValueConverter.getDbValueToBoolean(reader,"Disable_Username_Change"),
                                     DateCreated = DbValueConverter.getDbValueToDateTime(reader,"Date_Created"),
                                     LastActivity = DbValueConverter.getDbValueToDateTime(reader,"Last_Activity"),
                                     LastLockout = DbValueConverter.getDbValueToDateTime(reader,"Last_Lockout"),
                                     LastPasswordChange = DbValueConverter.getDbValueToDateTime(reader,"Last_Password_Change"),
                                     LastLogin = DbValueConverter.getDbValueToDateTime(reader,"Last_Login"),
                                     LastUsernameChange = DbValueConverter.getDbValueToDateTimeNullable(reader,"Last_Username_Change"),
                                     Comment = reader["Comment"].ToString(),
                                     DatiAnagrafici = new Anagrafica (DbValueConverter.getDbValueToString(reader,"Nome"),
                                                                DbValueConverter.getDbValueToString(reader,"Cognome"),
                                                                DbValueConverter.getDbValueToString(reader,"CF"), null, null),
                                     FailureAnswerAttempt = DbValueConverter.getDbValueToInt(reader,"Failed_Answer_Attempt"),
                                     FailureAnswerAttemptWindowStart = DbValueConverter.getDbValueToDateTime(reader,"Failed_Answer_Attempt_Window_Start"),
                                     FailurePasswordAttempt = DbValueConverter.getDbValueToInt(reader,"Failed_Password_Attempt"),
                                     FailurePasswordAttemptWindowStart = DbValueConverter.getDbValueToDateTime(reader,"Failed_Password_Attempt_Window_Start")            
            };

            return demo;
        }

        /// <summary>
        /// Shared by the password and answer failure counters; only the procedure name and the
        /// counter fields differ.
        /// </summary>
        private int UpdateFailureCounter(string storedprocedure, string username, int count, DateTime start)
        {
            // Both public counter methods call this with their own procedure name, so the
            // procedure must accept exactly @Username, @Count and @DateStart.
            SqlCommand cmd = new SqlCommand(storedprocedure, Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Count", SqlDbType.Int);
            cmd.Parameters.Add("@DateStart", SqlDbType.DateTime);
            cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(username);
            // The count is written as given. Any increment or reset decision has already been made
            // by the caller on the User object.
            cmd.Parameters["@Count"].Value = count;
            cmd.Parameters["@DateStart"].Value = DbValueConverter.getDbValueFromDateTime(start);
            return cmd.ExecuteNonQuery();
        }
        #endregion
    }
}
