/*
 * Persists staff Role entries through stored procedures and serves two text lookups over existing
 * description and office values. Save and Delete run on the base class connection and its current
 * transaction, while the two lookups pass only the connection. Save sends every field, receives
 * the key back through the input/output @id and stores it on the passed object before returning
 * it. Each lookup streams a single string column into a new list, one entry per row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm.Staff;
using System.Data;
using It.Garvanex.Helper.Dao.Sql;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm.Staff
{
	public class AdmStfRoleDaoSp : BaseDaoSp, IAdmStfRoleDao
	{
		#region Constructors

		public AdmStfRoleDaoSp(IConnectionManager<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlTransaction> db) : base(db)
		{
		}

		public AdmStfRoleDaoSp(IConnectionReaper db) : base(db)
		{
		}

		#endregion

		#region Insert

		/// <summary>
		/// Employee must be set because its Id is read without a check. Type goes out as its
		/// integer value, and each field passes through the DbValueConverter method matching its
		/// type.
		/// </summary>
		public It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff.Role Save(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff.Role demo)
		{
			SqlCommand command = null;

			command = new SqlCommand("SP_Adm_Stf_Role_REG", Db.getConnection(), Db.getTransaction());
			command.CommandType = CommandType.StoredProcedure;

			// input/output
			SqlParameter p = command.Parameters.Add("@id", SqlDbType.Decimal);
			// Without InputOutput, the key set by the procedure would not flow back into the
			// parameter that is read after execution.
			p.Direction = ParameterDirection.InputOutput;

			// input

			command.Parameters.Add("@staff_member", SqlDbType.Decimal);
			command.Parameters.Add("@type", SqlDbType.Int);
			command.Parameters.Add("@company", SqlDbType.NVarChar);
			command.Parameters.Add("@office", SqlDbType.NVarChar);
			command.Parameters.Add("@description", SqlDbType.NVarChar);
			command.Parameters.Add("@updated", SqlDbType.DateTime);

			command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

			command.Parameters["@staff_member"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Employee.Id);
			command.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)demo.Type);
			command.Parameters["@company"].Value = DbValueConverter.getDbValueFromString(demo.Company);
			command.Parameters["@office"].Value = DbValueConverter.getDbValueFromString(demo.Office);
			command.Parameters["@description"].Value = DbValueConverter.getDbValueFromString(demo.Description);
            command.Parameters["@updated"].Value = DbValueConverter.getDbValueFromDateTimeNullable(demo.Updated);

			command.ExecuteNonQuery();

			// The caller's Id is overwritten in place, so the argument and the returned object are
			// the same instance, now holding the stored key.
			demo.Id = (decimal)command.Parameters["@id"].Value;

			return demo;
		}

		#endregion

		#region Delete

		public int Delete(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff.Role demo)
		{
			SqlCommand command = null;

			command = new SqlCommand("SP_Adm_Stf_Role_DEL", Db.getConnection(), Db.getTransaction());
			command.CommandType = CommandType.StoredProcedure;

			// input
			command.Parameters.Add("@id", SqlDbType.Decimal);
			command.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

			// Returns the affected-row count reported by ExecuteNonQuery.
			return command.ExecuteNonQuery();
		}

		#endregion

		#region Custom

		/// <summary>
		/// Binds both strings to the LIST procedure and collects the description column of every
		/// row, in the order returned. With no rows the result is an empty list, never null.
		/// </summary>
		public List<string> FindDescription(string dsc, string filter)
		{
			SqlCommand command = null;

			// No transaction is attached here, unlike Save and Delete.
			command = new SqlCommand("SP_Adm_Stf_Role_Description_LIST", Db.getConnection());
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@description", SqlDbType.NVarChar);
			command.Parameters.Add("@filter", SqlDbType.NVarChar);
			command.Parameters["@description"].Value = DbValueConverter.getDbValueFromString(dsc);
			command.Parameters["@filter"].Value = DbValueConverter.getDbValueFromString(filter);

			using SqlDataReader reader = command.ExecuteReader();

			List<string> listDemo = new List<string>();

			while (reader.Read())
			{
                listDemo.Add(DbValueConverter.getDbValueToString(reader, "description"));
			}

			// Closing the reader here frees the connection for its next command; the using
			// declaration would otherwise release it only when the method exits.
			reader.Close();

			return listDemo;
		}

		public List<string> FindOffice(string dsc, string filter)
		{
			SqlCommand command = null;

			command = new SqlCommand("SP_Adm_Stf_Role_Office_LIST", Db.getConnection());
			command.CommandType = CommandType.StoredProcedure; 
			command.Parameters.Add("@office", SqlDbType.NVarChar);
			command.Parameters.Add("@filter", SqlDbType.NVarChar);
			command.Parameters["@office"].Value = DbValueConverter.getDbValueFromString(dsc);
			command.Parameters["@filter"].Value = DbValueConverter.getDbValueFromString(filter);

			using SqlDataReader reader = command.ExecuteReader();

			List<string> listDemo = new List<string>();

			while (reader.Read())
			{
                listDemo.Add(DbValueConverter.getDbValueToString(reader, "office"));
			}

			reader.Close();

			return listDemo;
		}

		#endregion
	}
}
