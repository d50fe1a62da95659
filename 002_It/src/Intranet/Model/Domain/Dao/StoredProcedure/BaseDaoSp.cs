/*
 * Runs a stored procedure, either with no arguments or with one NVarChar filter, on the connection
 * the manager supplies, and maps every returned row into a new list of id/name pairs,
 * id/name/description triples, or those triples plus a boolean flag. Each method builds a
 * StoredProcedure SqlCommand on Db.getConnection(), reads rows with a SqlDataReader, and returns
 * the list. Db must be set before any list method runs, and both constructors set it. The
 * procedures must return columns named Id and Denominazione, plus Descrizione and check for the
 * wider shapes.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.View.Commons;
using System.Data.SqlClient;
using It.Garvanex.Db.Model.Domain.Dao;
using System.Data;

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    public class BaseDaoSp : BaseDao<SqlConnection, SqlTransaction>
    {
        /// <summary>
        /// Connection manager behind Db; every list method takes its SqlConnection from here, so
        /// replacing it through the setter redirects later queries.
        /// </summary>
        private IConnectionManager<SqlConnection, SqlTransaction> db;

        public IConnectionManager<SqlConnection, SqlTransaction> Db { get => db; set => db = value; }

        /// <summary>
        /// Only Db keeps the manager; the base constructor does not store it.
        /// </summary>
        public BaseDaoSp(IConnectionManager<SqlConnection, SqlTransaction> reaper) : base(reaper)
        {
            this.Db = reaper;
        }
        /// <summary>
        /// The cast throws InvalidCastException right away if the reaper passed in is not also an
        /// IConnectionManager for SqlConnection and SqlTransaction.
        /// </summary>
        public BaseDaoSp(IConnectionReaper reaper)
            : base(reaper)
        {
            this.Db = (IConnectionManager<SqlConnection, SqlTransaction>)reaper;
        }
        /// <summary>
        /// Returns an empty list when the procedure yields no rows. Id goes through ToString and
        /// decimal.Parse, both under the current culture, so the text round-trips, but a DBNull Id
        /// becomes an empty string and throws FormatException, which this catch does not handle.
        /// </summary>
        public List<IdDeno> ListIdDeno(string storedprocedure)
        {
            List<IdDeno> ret = new List<IdDeno>();
            try
            {
                // No transaction is assigned to the command, and ExecuteReader requires the
                // connection that getConnection returns to be already open.
                SqlCommand Command = new SqlCommand(storedprocedure, Db.getConnection());
                Command.CommandType = System.Data.CommandType.StoredProcedure;
                using SqlDataReader oReader = Command.ExecuteReader();
                while (oReader.Read())
                {
                    ret.Add(new IdDeno() { Id = decimal.Parse(oReader["Id"].ToString()), Denominazione = oReader["Denominazione"].ToString() });
                }
                // Closing here frees the connection for the next command before returning, and the
                // using declaration still disposes the reader when the method exits.
                oReader.Close();

            }
            catch (SqlException exc)
            {
                // A bare throw rethrows the SqlException with its original stack trace, so callers
                // see the database error unchanged.
                throw;
            }

            return ret;
        }
        public List<IdDeno> ListIdDeno(string storedprocedure, string filter, string paramname)
        {
            List<IdDeno> ret = new List<IdDeno>();
            try
            {
                SqlCommand Command = new SqlCommand(storedprocedure, Db.getConnection());
                Command.CommandType = System.Data.CommandType.StoredProcedure;
                // The filter is bound as NVarChar with its size taken from the value. If filter is
                // null, Value stays null and SqlClient does not send the parameter; only
                // DBNull.Value carries SQL NULL.
                Command.Parameters.Add(paramname, System.Data.SqlDbType.NVarChar);
                Command.Parameters[paramname].Value = filter;
                using SqlDataReader oReader = Command.ExecuteReader();
                while (oReader.Read())
                {
                    decimal Id = decimal.Parse(oReader["Id"].ToString());
                    string Denominazione = oReader["Denominazione"].ToString();
                    ret.Add(new IdDeno() { Id = Id, Denominazione = Denominazione });
                }
                oReader.Close();

            }
            catch (SqlException exc)
            {
                throw;
            }

            return ret;
        }
        public List<IdDenoDesc> ListIdDenoDesc(string storedprocedure)
        {
            List<IdDenoDesc> ret = new List<IdDenoDesc>();
            try
            {
                SqlCommand Command = new SqlCommand(storedprocedure, Db.getConnection());
                Command.CommandType = System.Data.CommandType.StoredProcedure;
                using SqlDataReader oReader = Command.ExecuteReader();
                while (oReader.Read())
                {
                    // Same mapping as ListIdDeno, with Descrizione added. A DBNull description
                    // becomes an empty string rather than null.
                    ret.Add(new IdDenoDesc() { Id = decimal.Parse(oReader["Id"].ToString()), Denominazione = oReader["Denominazione"].ToString(), Descrizione = oReader["Descrizione"].ToString() });
                }
                oReader.Close();

            }
            catch (SqlException exc)
            {
                throw exc;
            }

            return ret;
        }
        public List<IdDenoDesc> ListIdDenoDesc(string storedprocedure, string filter, string paramname)
        {
            List<IdDenoDesc> ret = new List<IdDenoDesc>();
            try
            {
                SqlCommand Command = new SqlCommand(storedprocedure, Db.getConnection());
                Command.CommandType = System.Data.CommandType.StoredProcedure;
                Command.Parameters.Add(paramname, System.Data.SqlDbType.NVarChar);
                Command.Parameters[paramname].Value = filter;
                using SqlDataReader oReader = Command.ExecuteReader();
                while (oReader.Read())
                {
                    decimal Id = decimal.Parse(oReader["Id"].ToString());
                    string Denominazione = oReader["Denominazione"].ToString();
                    string Descrizione = oReader["Descrizione"].ToString();
                    ret.Add(new IdDenoDesc() { Id = Id, Denominazione = Denominazione, Descrizione = Descrizione });
                }
                oReader.Close();

            }
            catch (SqlException exc)
            {
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Adds a Check flag to the id/name/description shape, using the same Id parsing and reader
        /// handling as the methods above.
        /// </summary>
        public List<IdDnmDscChk> ListIdDnmDscChk(string storedprocedure)
        {
            List<IdDnmDscChk> ret = new List<IdDnmDscChk>();
            try
            {
                SqlCommand Command = new SqlCommand(storedprocedure, Db.getConnection());
                Command.CommandType = System.Data.CommandType.StoredProcedure;
                using SqlDataReader oReader = Command.ExecuteReader();
                while (oReader.Read())
                {
                    // Check is false only when the column's text is exactly "0". For example, an
                    // int 1 gives true, 0 gives false, DBNull gives "" and so true, and a bit
                    // column read as false gives "False" and so true.
                    ret.Add(new IdDnmDscChk() { Id = decimal.Parse(oReader["Id"].ToString()), Denominazione = oReader["Denominazione"].ToString(), Descrizione = oReader["Descrizione"].ToString(), Check = !oReader["check"].ToString().Equals("0") });
                }
                oReader.Close();

            }
            catch (SqlException exc)
            {
                throw;
            }

            return ret;
        }
        public List<IdDnmDscChk> ListIdDnmDscChk(string storedprocedure, string filter, string paramname)
        {
            List<IdDnmDscChk> ret = new List<IdDnmDscChk>();
            try
            {
                SqlCommand Command = new SqlCommand(storedprocedure, Db.getConnection());
                Command.CommandType = System.Data.CommandType.StoredProcedure;
                Command.Parameters.Add(paramname, System.Data.SqlDbType.NVarChar);
                Command.Parameters[paramname].Value = filter;
                using SqlDataReader oReader = Command.ExecuteReader();
                while (oReader.Read())
                {
                    decimal Id = decimal.Parse(oReader["Id"].ToString());
                    string Denominazione = oReader["Denominazione"].ToString();
                    string Descrizione = oReader["Descrizione"].ToString();
                    // Uses the same rule as the unfiltered overload, so any change to how check is
                    // read belongs in both places.
                    bool Check = !oReader["check"].ToString().Equals("0");

                    ret.Add(new IdDnmDscChk() { Id = Id, Denominazione = Denominazione, Descrizione = Descrizione, Check = Check });
                }
                oReader.Close();

            }
            catch (SqlException exc)
            {
                throw;
            }

            return ret;
        }
    }
}
