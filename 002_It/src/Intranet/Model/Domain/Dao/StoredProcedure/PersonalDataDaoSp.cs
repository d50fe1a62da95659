/*
 * Reads and writes a person's name, surname, fiscal code, photo and default resource id through
 * SQL Server stored procedures on the connection held by the inherited Db. Get runs without a
 * transaction and looks the person up by fiscal code or by username. Save, Update and UpdatePhoto
 * run inside Db's current transaction and return the affected-row count from ExecuteNonQuery.
 * Values pass through DbValueConverter in both directions.
 */
using System.Data;
using System.Data.SqlClient;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Helper.Dao.Sql;

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    public class PersonalDataDaoSp : BaseDaoSp, IPersonalDataDao
    {
        public PersonalDataDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        {

        }

        public PersonalDataDaoSp(IConnectionReaper db)
            : base(db)
        {

        }

        public Anagrafica Get(User user)
        {
            SqlCommand cmd = null;
            // Fiscal code wins over username when both are set. When both are null, cmd stays null
            // and setting CommandType below throws NullReferenceException.
            if (user.FiscalCode != null)
            {
                // No transaction is attached, so this read fails while Db has a transaction
                // pending on the same connection.
                cmd = new SqlCommand("SP_AUTHENTICATION_AnagraficheByFiscalCode_VIS", Db.getConnection());
                cmd.Parameters.Add("@CF", SqlDbType.NVarChar);
                cmd.Parameters["@CF"].Value = DbValueConverter.getDbValueFromString(user.FiscalCode);
            }
            else if (user.Username != null)
            {
                cmd = new SqlCommand("SP_AUTHENTICATION_AnagraficheByUsername_VIS", Db.getConnection());
                cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
                cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
            }


            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader reader = cmd.ExecuteReader();
            // Only the first row is used, and null is returned when the lookup finds nothing.
            Anagrafica personalData = null;
            if (reader.Read())
            {
                personalData = new Anagrafica(
                    DbValueConverter.getDbValueToString(reader, "Nome"),
                    DbValueConverter.getDbValueToString(reader, "Cognome"),
                    DbValueConverter.getDbValueToString(reader, "CF"),
                    DbValueConverter.getDbValueToString(reader, "Foto"),
                    DbValueConverter.getDbValueToDecimalNullable(reader, "Resource_Id")
                    );
            }
            reader.Close();
            return personalData;
        }

        public int Save(Anagrafica personalData)
        {
            SqlCommand cmd = new SqlCommand(
                "SP_AUTHENTICATION_Anagrafiche_REG",
                Db.getConnection(),
                Db.getTransaction()
                );

            cmd.CommandType = CommandType.StoredProcedure;


            cmd.Parameters.Add("@CF", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Nome", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Cognome", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Foto", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);

            cmd.Parameters["@CF"].Value = DbValueConverter.getDbValueFromString(personalData.CodiceFiscale);
            cmd.Parameters["@Nome"].Value = DbValueConverter.getDbValueFromString(personalData.Nome);
            cmd.Parameters["@Cognome"].Value = DbValueConverter.getDbValueFromString(personalData.Cognome);
            cmd.Parameters["@Foto"].Value = DbValueConverter.getDbValueFromString(personalData.Foto);
            cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(personalData.DefaultResourceId);
            // The result is the row count reported by the procedure, which ADO.NET gives as -1
            // when the procedure sets NOCOUNT on, so callers cannot rely on it meaning one row.
            return cmd.ExecuteNonQuery();
        }

        public int Update(Anagrafica personalData)
        {
            // Update sends exactly the same call as Save, so any difference between inserting and
            // updating lies with SP_AUTHENTICATION_Anagrafiche_REG.
            return Save(personalData);
        }

        public int UpdatePhoto(Anagrafica personalData)
        {
            SqlCommand cmd = new SqlCommand(
                "SP_Anagrafiche_Photo_REG",
                Db.getConnection(),
                Db.getTransaction()
                );

            cmd.CommandType = CommandType.StoredProcedure;


            cmd.Parameters.Add("@CF", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Foto", SqlDbType.NVarChar);


            // Only the photo is sent, keyed by the fiscal code, so CodiceFiscale must be set for
            // the intended row to change.
            cmd.Parameters["@CF"].Value = DbValueConverter.getDbValueFromString(personalData.CodiceFiscale);
            cmd.Parameters["@Foto"].Value = DbValueConverter.getDbValueFromString(personalData.Foto);

            return cmd.ExecuteNonQuery();
        }
    }
}
