/*
 * Writes and removes staff Renumeration records through two stored procedures. Each command runs
 * on the connection and the current transaction held by the base class, so it takes part in
 * whatever unit of work the caller opened. Save maps the entity onto procedure parameters and
 * reads the stored key back through @id. It then writes that key onto the same object it returns.
 * Delete sends only the key.
 */
using System;
using System.Data.SqlClient;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm.Staff;
using System.Data;
using It.Garvanex.Helper.Dao.Sql;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm.Staff
{
	public class AdmStfRenumerationDaoSp : It.Garvanex.Db.Model.Domain.Dao.StoredProcedure.BaseDaoSp, IAdmStfRenumerationDao
	{
		#region Constructors

		public AdmStfRenumerationDaoSp(IConnectionManager<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlTransaction> db) : base(db)
		{
		}

		public AdmStfRenumerationDaoSp(IConnectionReaper db) : base(db)
		{
		}

		#endregion

		#region Insert

		public It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff.Renumeration Save(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff.Renumeration demo)
		{
			SqlCommand command = null;

			command = new SqlCommand("SP_Adm_Stf_Renumeration_REG", base.Db.getConnection(), base.Db.getTransaction());
			command.CommandType = CommandType.StoredProcedure;

			// input/output
			SqlParameter p = command.Parameters.Add("@id", SqlDbType.Decimal);
			// InputOutput lets the procedure hand the key back through @id. Without it, the
			// read-back below would see only the value sent in.
			p.Direction = ParameterDirection.InputOutput;

			// input

			command.Parameters.Add("@staff_member", SqlDbType.Decimal);
			command.Parameters.Add("@amount", SqlDbType.Decimal);
			command.Parameters.Add("@description", SqlDbType.NVarChar);
			command.Parameters.Add("@type", SqlDbType.Int);
			command.Parameters.Add("@year", SqlDbType.DateTime);
            
            command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

            command.Parameters["@staff_member"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Employee.Id);
            command.Parameters["@amount"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Amount);
            command.Parameters["@description"].Value = DbValueConverter.getDbValueFromString(demo.Description);
			// Type is an enum sent as its underlying integer, so a member with value 2 reaches
			// @type as 2.
			command.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)demo.Type);
			command.Parameters["@year"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Year);

			command.ExecuteNonQuery();

			// The direct cast needs a decimal in the returned @id, so the procedure must always
			// set it. The caller's object is updated in place and is the same instance as the
			// return value.
			demo.Id = (decimal)command.Parameters["@id"].Value;

			return demo;
		}

		#endregion

		#region Delete

		public int Delete(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff.Renumeration demo)
		{
			SqlCommand command = null;

			command = new SqlCommand("SP_Adm_Stf_Renumeration_DEL", base.Db.getConnection(), base.Db.getTransaction());
			command.CommandType = CommandType.StoredProcedure;

			// input
			command.Parameters.Add("@id", SqlDbType.Decimal);
			command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

			// ExecuteNonQuery reports rows affected: 1 for one row removed and 0 for no match. It
			// reports -1 when the procedure runs with NOCOUNT ON.
			return command.ExecuteNonQuery();
		}

		#endregion
	}
}
