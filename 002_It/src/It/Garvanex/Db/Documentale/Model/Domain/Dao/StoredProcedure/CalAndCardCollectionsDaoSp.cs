/*
 * Stores, deletes and reads Collection rows that belong to a CalAndCard owner, with each operation
 * mapped to one stored procedure. Writes run on the base class connection and current transaction,
 * while reads use the connection alone. Reads build each object through the shared row mapper,
 * which fills the owner with its Id only. SaveOrUpdate returns the key that the procedure hands
 * back in @id and does not update the passed object, so callers must use the return value. Get
 * returns null when no row matches, and FindAndList returns an empty list.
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
    public class CalAndCardCollectionsDaoSp : BaseDaoSp, ICalAndCardCollectionsDao
    {
        #region Constructors

        public CalAndCardCollectionsDaoSp(IConnectionManager<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlTransaction> db) : base(db)
        {
        }

        public CalAndCardCollectionsDaoSp(IConnectionReaper db) : base(db)
        {
        }

        #endregion

        /// <summary>
        /// Compile a collection from a reader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private Collection CompileCollectionFromReader(SqlDataReader reader, bool withsec)
        {
            // Owner is a stub carrying only the calandcard key, not a loaded CalAndCard.
            // RefreshTime is parsed from the column's text form, so the column must hold a value
            // whose string parses as a TimeSpan; for example, "00:15:00" becomes fifteen minutes.
            return new Collection()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                Owner = new CalAndCard() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "calandcard") },
                Url = DbValueConverter.getDbValueToString(reader, "url"),
                Name = DbValueConverter.getDbValueToString(reader, "name"),
                ReadOnly = DbValueConverter.getDbValueToBoolean(reader, "readonly"),
                RefreshTime = TimeSpan.Parse(reader["refreshtime"].ToString()),
                Type =DbValueConverter.getDbValueToInt(reader, "type")
            };
        }

        #region Insert

        /// <summary>
        /// Insert a collection and returns the id
        /// </summary> 
        /// <param name="c"></param>
        /// <returns></returns>
        public decimal SaveOrUpdate(Collection c)
        {
            SqlCommand command = null;

            // Owner must be non-null because its Id is sent without a check.
            command = new SqlCommand("SP_CalAndCard_Collections_REG", Db.getConnection(), Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            // input/output
            SqlParameter p = command.Parameters.Add("@id", SqlDbType.Decimal);
            // InputOutput carries the current Id in and the stored key out.
            p.Direction = ParameterDirection.InputOutput;

            // input
            command.Parameters.Add("@calandcard", SqlDbType.Decimal);
            command.Parameters.Add("@url", SqlDbType.NVarChar);
            command.Parameters.Add("@name", SqlDbType.NVarChar);
            command.Parameters.Add("@readonly", SqlDbType.Bit);
            command.Parameters.Add("@refreshtime", SqlDbType.Time);
            command.Parameters.Add("@type", SqlDbType.SmallInt);

            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.Id);

            command.Parameters["@calandcard"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.Owner.Id);
            command.Parameters["@url"].Value = DbValueConverter.getDbValueFromString(c.Url);
            command.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(c.Name);
            command.Parameters["@readonly"].Value = DbValueConverter.getDbValueFromBoolean(c.ReadOnly);
            // RefreshTime is assigned directly as a TimeSpan, which matches the Time parameter
            // type, instead of going through the converter used for the other fields.
            command.Parameters["@refreshtime"].Value = c.RefreshTime; 
            command.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt(c.Type);

            command.ExecuteNonQuery();


            // The output value is converted to a decimal through its string form: 17 becomes "17"
            // and parses back to 17. The passed Collection keeps its old Id.
            return decimal.Parse(p.Value.ToString());
        }

        #endregion

        #region Delete

        /// <summary>
        /// Delete a collection
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public decimal Delete(Collection c)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_Collections_DEL", Db.getConnection(), Db.getTransaction());
            command.CommandType = CommandType.StoredProcedure;

            // input
            command.Parameters.Add("@id", SqlDbType.Decimal);
            command.Parameters["@id"].Value = c.Id;

            // Returns the rows-affected count from ExecuteNonQuery, widened to decimal.
            return command.ExecuteNonQuery();
        }

        #endregion

        #region Find

        /// <summary>
        /// Searches a collection by the calendar id
        /// </summary>
        /// <param name="demo"></param>
        /// <returns></returns>
        public List<Collection> FindAndList(Collection demo)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_Collections_LIST", Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@calandcard", SqlDbType.Decimal);
            command.Parameters.Add("@type", SqlDbType.SmallInt);
            // Filters by owner key and Type, both taken from the demo object, so demo.Owner must
            // be set.
            command.Parameters["@calandcard"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Owner.Id);
            command.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt(demo.Type);

            using SqlDataReader reader = command.ExecuteReader();

            List<Collection> listDemo = new List<Collection>();

            while (reader.Read())
            {
                // FindAndList passes false for the mapper flag, while Get passes true.
                Collection item = CompileCollectionFromReader(reader, false);
                listDemo.Add(item);
            }

            reader.Close();

            return listDemo;
        }
        #endregion

        #region Get

        /// <summary>
        /// Retrieves a collection by its id
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public Collection Get(Collection c)
        {
            SqlCommand command = null;

            command = new SqlCommand("SP_CalAndCard_Collections_ById_VIS", Db.getConnection());
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@collection_id", SqlDbType.Decimal);
            command.Parameters["@collection_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(c.Id);

            using SqlDataReader reader = command.ExecuteReader();

            Collection collection = null;

            // Only the first row is mapped and any further rows are ignored.
            if (reader.Read())
            {
                collection = CompileCollectionFromReader(reader, true);
            }

            reader.Close();

            return collection;
        }

        #endregion
    }
}
