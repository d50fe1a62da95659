/*
 * Reads and writes staff members, their records, roles and pay entries by calling SQL Server
 * stored procedures through the connection held in Db. Each read builds a SqlCommand, binds
 * parameters taken from a partly filled object used as a filter, and maps each result row with one
 * of the Compile...FromReader methods at the end of the class. LoadAll and LoadWithRnmAndRle chain
 * queries: they fetch one member, then run the role and pay list procedures on the same connection
 * to fill a MemberWithRnmAndRle. Save and Delete enlist in Db's current transaction, while the
 * reads pass none.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Collections.Generic;

using Intranet.Model.Domain.Dao.StoredProcedure;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;
using It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm.Staff;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;
using It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent.Staff;
using It.Garvanex.Db.Model.View.Attachments;
using It.Garvanex.Helper.Dao.Sql;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm.Staff {

	/// <summary>
	/// Implements both the staff DAO interface and the attachments DAO interface, but every
	/// attachments member throws NotSupportedException, so only the staff operations do any work.
	/// </summary>
	public class AdmStfEmployeesDaoSp : BaseDaoSp, IAttachmentsDao, IAdmStfEmployeesDao {

		/// <summary>
		/// Hands the connection manager to the base class; the overload below takes a connection
		/// reaper instead, and both paths leave Db ready for the commands in this class.
		/// </summary>
		public AdmStfEmployeesDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
			: base(db) {

		}

		public AdmStfEmployeesDaoSp(IConnectionReaper db)
			: base(db) {

		}

		/// <summary>
		/// Looks a member up by its own Id, its record Id and the record's resource Id. demo.Record
		/// and demo.Record.Resource must not be null, because their Id properties are read without
		/// a check. Only the first row is mapped, and null is returned when the procedure gives no
		/// rows.
		/// </summary>
		public Member Load(Member demo) {
			SqlCommand cmd = new SqlCommand("SP_Adm_Stf_VIS", Db.getConnection());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id", SqlDbType.Decimal);
			cmd.Parameters.Add("@id_record", SqlDbType.Decimal);
			cmd.Parameters.Add("@id_resource", SqlDbType.Decimal);
			cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
			cmd.Parameters["@id_record"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Record.Id);
			cmd.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Record.Resource.Id);
			
			// The reader is closed before returning so the connection is free for the next
			// command; the role and pay lists in LoadWithRnmAndRle depend on this, since they reuse
			// the same connection.
			using SqlDataReader reader = cmd.ExecuteReader();
			Member demom = null;
			if (reader.Read()) {
				demom = CompileMemberFromReader(reader, false);
			}
			reader.Close();
			
			return demom;
		}

		/// <summary>
		/// Binds the same three keys as Load but calls the record-level procedure, so the result
		/// carries record status, notes and dates as well as the employee. After the reader is
		/// closed it runs two more queries to attach the employee's roles and pay entries.
		/// </summary>
		public RecordOfStaffMember LoadAll(Member demo) {
			SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Staff_VIS", Db.getConnection());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id", SqlDbType.Decimal);
			cmd.Parameters.Add("@id_record", SqlDbType.Decimal);
			cmd.Parameters.Add("@id_resource", SqlDbType.Decimal);
			cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
			cmd.Parameters["@id_record"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Record.Id);
			cmd.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Record.Resource.Id);

			using SqlDataReader reader = cmd.ExecuteReader();
			RecordOfStaffMember rcdm = null;
			if (reader.Read()) {
				rcdm = CompileRecordFromReader(reader, false);
			}
			reader.Close();
			// Returning here when no row came back keeps ListRoles and ListRenumeration from being
			// handed a null employee, which would throw when they read demo.Id.
			if (rcdm == null) return null;
			// The plain Member built from the row is wrapped so the two lists can be attached, and
			// the record's Employee is then replaced by the wrapper, so callers get one object
			// holding both lists.
			MemberWithRnmAndRle mwrar = new MemberWithRnmAndRle(rcdm.Employee);
			mwrar.Roles = ListRoles(rcdm.Employee);
			mwrar.Renumerations = ListRenumeration(rcdm.Employee);
			rcdm.Employee = mwrar;
			return rcdm;
		}

        /// <summary>
        /// Follows the same chain as LoadAll but starts from the member alone: Load fetches the
        /// row, then the two list procedures fill the wrapper. When no member matches, null is
        /// returned rather than an empty wrapper.
        /// </summary>
        public MemberWithRnmAndRle LoadWithRnmAndRle(Member demo)
        {
            Member loaded = Load(demo);
            if (loaded == null) return null;
            MemberWithRnmAndRle retMwrar = new MemberWithRnmAndRle(loaded);
            retMwrar.Roles = ListRoles(retMwrar);
            retMwrar.Renumerations = ListRenumeration(retMwrar);
            return retMwrar;
        }


		/// <summary>
		/// Returns one Role per row of the role list procedure for the member's Id. With no rows
		/// the result is an empty list, never null, so callers can iterate it directly.
		/// </summary>
		public List<Role> ListRoles(Member demo) {
			List<Role> roleList = new List<Role>();

			SqlCommand cmd = new SqlCommand("SP_Adm_Stf_Role_LIST", Db.getConnection());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id_member", SqlDbType.Decimal);
			cmd.Parameters["@id_member"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

			using SqlDataReader reader = cmd.ExecuteReader();
			while (reader.Read()) {
				Role demor = CompileRoleFromReader(reader, false);
				roleList.Add(demor);
			}
			reader.Close();

			return roleList;
		}


		/// <summary>
		/// Works like ListRoles for pay entries: one Renumeration per row, and an empty list when
		/// the member has none.
		/// </summary>
		public List<Renumeration> ListRenumeration(Member demo) {
			List<Renumeration> renList = new List<Renumeration>();

			SqlCommand cmd = new SqlCommand("SP_Adm_Stf_Renumeration_LIST", Db.getConnection());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id_member", SqlDbType.Decimal);
			cmd.Parameters["@id_member"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

			using SqlDataReader reader = cmd.ExecuteReader();
			while (reader.Read()) {
				Renumeration demor = CompileRenumerationFromReader(reader, false);
				renList.Add(demor);
			}
			reader.Close();

			return renList;
		}

		/// <summary>
		/// Writes only the member's own fields and its record Id; roles and pay entries held by a
		/// MemberWithRnmAndRle are not saved here. The command joins Db's current transaction, so
		/// committing or rolling back is left to the caller.
		/// </summary>
		public Member Save(Member demo) {
			SqlCommand cmd = new SqlCommand("SP_Adm_Stf_REG", Db.getConnection(), Db.getTransaction());
			cmd.CommandType = CommandType.StoredProcedure;

			SqlParameter idParameter = cmd.Parameters.Add("@id", SqlDbType.Decimal);
			// Marking @id as InputOutput lets the procedure send a key back in the same parameter
			// that carried the caller's Id.
			idParameter.Direction = ParameterDirection.InputOutput;
			cmd.Parameters.Add("@record", SqlDbType.Decimal);
			cmd.Parameters.Add("@type", SqlDbType.Int);
			cmd.Parameters.Add("@name", SqlDbType.NVarChar);
			cmd.Parameters.Add("@surname", SqlDbType.NVarChar);
			cmd.Parameters.Add("@fiscalcode", SqlDbType.NVarChar);

			cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);
			cmd.Parameters["@record"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Record.Id);
			// The enum is sent as its numeric value; CompileMemberFromReader casts the stored int
			// back to MmbTypes the same way, so the two must stay in step.
			cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)demo.Type);
			cmd.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(demo.Name);
			cmd.Parameters["@surname"].Value = DbValueConverter.getDbValueFromString(demo.Surname);
			cmd.Parameters["@fiscalcode"].Value = DbValueConverter.getDbValueFromString(demo.FiscalCode);

			cmd.ExecuteNonQuery();
			// Whatever the procedure leaves in @id is copied onto demo, and the same instance is
			// returned rather than a new one.
			demo.Id = (decimal?)cmd.Parameters["@id"].Value;

			return demo;
		}

		/// <summary>
		/// Deletes by Id alone inside the current transaction and returns ExecuteNonQuery's count,
		/// which is the number of affected rows unless the procedure turns row counting off, in
		/// which case it is -1.
		/// </summary>
		public int Delete(Member demo) {
			SqlCommand cmd = new SqlCommand("SP_Adm_Stf_DEL", Db.getConnection(), Db.getTransaction());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id", SqlDbType.Decimal);
			cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Id);

			return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Filters records by author, resource, record type, the employee's name and surname, and a
		/// comma-separated status string passed through unchanged for the procedure to split.
		/// </summary>
		public List<RecordOfStaffMember> Find(RecordOfStaffMember demo, string commaseparatedstatus) {
			SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Staff_ByCommaSeparatedStatus_LIST", Db.getConnection());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id_author", SqlDbType.Decimal);
			cmd.Parameters.Add("@id_resource", SqlDbType.Decimal);
			cmd.Parameters.Add("@type", SqlDbType.Int);
			cmd.Parameters.Add("@name", SqlDbType.NVarChar);
			cmd.Parameters.Add("@surname", SqlDbType.NVarChar);
			cmd.Parameters.Add("@status", SqlDbType.NVarChar);

			// The author Id goes through the non-nullable converter, so demo.Author must be set
			// with a real Id; demo.Resource and demo.Employee must also be non-null.
			cmd.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
			cmd.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
			cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)demo.Type);
			cmd.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(demo.Employee.Name);
			cmd.Parameters["@surname"].Value = DbValueConverter.getDbValueFromString(demo.Employee.Surname);
			cmd.Parameters["@status"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);

			using SqlDataReader reader = cmd.ExecuteReader();
			List<RecordOfStaffMember> records = new List<RecordOfStaffMember>();
			while (reader.Read()) {
				// Rows are mapped by CompileRecordFromReader alone, so each Employee here has no
				// roles or pay entries; only LoadAll fills those.
				RecordOfStaffMember rcd = CompileRecordFromReader(reader, false);
				records.Add(rcd);
			}
			reader.Close();

			return records;
		}

		public List<RecordOfStaffMember> FindByText(RecordOfStaffMember demo, string commaseparatedstatus, string commaseparatedtype) {
			SqlCommand cmd = new SqlCommand("SP_Adm_Trn_Staff_byText_LIST", Db.getConnection());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@id_author", SqlDbType.Decimal);
			cmd.Parameters.Add("@id_resource", SqlDbType.Decimal);
			cmd.Parameters.Add("@name", SqlDbType.NVarChar);
			cmd.Parameters.Add("@surname", SqlDbType.NVarChar);
			cmd.Parameters.Add("@status", SqlDbType.NVarChar);
			cmd.Parameters.Add("@type", SqlDbType.NVarChar);

			cmd.Parameters["@id_author"].Value = DbValueConverter.getDbValueFromDecimal(demo.Author.Id);
			cmd.Parameters["@id_resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(demo.Resource.Id);
			cmd.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(demo.Employee.Name);
			cmd.Parameters["@surname"].Value = DbValueConverter.getDbValueFromString(demo.Employee.Surname);
			cmd.Parameters["@status"].Value = DbValueConverter.getDbValueFromString(commaseparatedstatus);
			cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromString(commaseparatedtype);

			using SqlDataReader reader = cmd.ExecuteReader();
			List<RecordOfStaffMember> records = new List<RecordOfStaffMember>();
			while (reader.Read()) {
				RecordOfStaffMember rcd = CompileRecordFromReader(reader, false);
				records.Add(rcd);
			}
			reader.Close();

			return records;
		}

		#region Common methods for attachment

		/// <summary>
		/// Each attachments member only throws NotSupportedException, so a caller using this class
		/// through IAttachmentsDao gets that exception on every call.
		/// </summary>
		public int DeleteAttachment(It.Garvanex.Db.Model.View.Attachments.IAttachment att) {
			throw new System.NotSupportedException();
		}

		public int DeleteFile(It.Garvanex.Db.Model.View.Attachments.IAttachmentFile file) {
			throw new System.NotSupportedException();
		}

		public It.Garvanex.Db.Model.View.Attachments.IAttachmentFile Load(It.Garvanex.Db.Model.View.Attachments.IAttachmentGroup grp, It.Garvanex.Db.Model.View.Attachments.IAttachmentFile file) {
			throw new System.NotSupportedException();
		}

		public It.Garvanex.Db.Model.View.Attachments.IAttachment LoadAll(It.Garvanex.Db.Model.View.Attachments.IAttachment att) {
			throw new System.NotSupportedException();
		}

		public It.Garvanex.Db.Model.View.Attachments.IAttachmentGroup LoadAll(It.Garvanex.Db.Model.View.Attachments.IAttachmentGroup group) {
			throw new System.NotSupportedException();
		}

		public It.Garvanex.Db.Model.View.Attachments.IAttachmentFile Save(It.Garvanex.Db.Model.View.Attachments.IAttachmentFile file) {
			throw new System.NotSupportedException();
		}

		public It.Garvanex.Db.Model.View.Attachments.IAttachment Save(It.Garvanex.Db.Model.View.Attachments.IAttachment att) {
			throw new System.NotSupportedException();
		}

		public It.Garvanex.Db.Model.View.Attachments.IAttachmentGroup Save(It.Garvanex.Db.Model.View.Attachments.IAttachmentGroup group) {
			throw new System.NotSupportedException();
		}
		#endregion

		/// <summary>
		/// Reads "idr" twice, once as the record's Id and once as the employee's Record.Id, so the
		/// nested member points back at its record. The record type comes from "typer" and the
		/// employee type from "type". Enum casts do not check range, so an int with no matching
		/// member is kept as is.
		/// </summary>
		public RecordOfStaffMember CompileRecordFromReader(SqlDataReader reader, bool bo) {
			RecordOfStaffMember rcd = new RecordOfStaffMember() {
				Id = DbValueConverter.getDbValueToDecimalNullable(reader, "idr"),
				Author = new User() { 
					Id = DbValueConverter.getDbValueToDecimal(reader, "author") 
				},
				Resource = new Resource() {
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "resource")
				},
				Type = (RcdType)DbValueConverter.getDbValueToInt(reader, "typer"),
				Status = (RcdStatus)DbValueConverter.getDbValueToInt(reader, "status"),
				Notes = DbValueConverter.getDbValueToString(reader, "notes"),
				NotesCancellation = DbValueConverter.getDbValueToString(reader, "notes_cancellation"),
                Created = DbValueConverter.getDbValueToDateTimeNullable(reader, "created"),
                Modified = DbValueConverter.getDbValueToDateTimeNullable(reader, "modified"),
				Employee = new Member() {
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
					Name = DbValueConverter.getDbValueToString(reader, "name"),
					Surname = DbValueConverter.getDbValueToString(reader, "surname"),
					FiscalCode = DbValueConverter.getDbValueToString(reader, "fiscalcode"),
					Type = (MmbTypes)DbValueConverter.getDbValueToInt(reader, "type"),
					Record = new Record()
					{
						Id = DbValueConverter.getDbValueToDecimalNullable(reader, "idr")
					}
				}
			};
			return rcd;
		}

		/// <summary>
		/// Uses the same column names as the employee part of CompileRecordFromReader, so the row
		/// it reads must carry id, name, surname, fiscalcode, type and idr.
		/// </summary>
		public Member CompileMemberFromReader(SqlDataReader reader, bool bo) {
			Member demo = new Member() {
				Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
				Name = DbValueConverter.getDbValueToString(reader, "name"),
				Surname = DbValueConverter.getDbValueToString(reader, "surname"),
				FiscalCode = DbValueConverter.getDbValueToString(reader, "fiscalcode"),
				Type = (MmbTypes)DbValueConverter.getDbValueToInt(reader, "type"),
				Record = new Record() {
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "idr")
				}
			};
			return demo;
		}

		/// <summary>
		/// The Role's Employee holds only the Id from "staff_member"; other member fields stay
		/// unset, and LoadAll and LoadWithRnmAndRle do not fill them either.
		/// </summary>
		public Role CompileRoleFromReader(SqlDataReader reader, bool bo) {
			Role demor = new Role() {
				Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
				Employee = new Member() {
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "staff_member")
				},
				Company = DbValueConverter.getDbValueToString(reader, "company"),
				Office = DbValueConverter.getDbValueToString(reader, "office"),
				Description = DbValueConverter.getDbValueToString(reader, "description"),
				Updated = DbValueConverter.getDbValueToDateTimeNullable(reader, "updated"),
				Type = (RleTypes)DbValueConverter.getDbValueToInt(reader, "type")
			};
			return demor;
		}

		/// <summary>
		/// Like roles, each pay entry links to its member by Id alone. Amount stays null when the
		/// column is null, and Year is read as a nullable DateTime rather than a number.
		/// </summary>
		public Renumeration CompileRenumerationFromReader(SqlDataReader reader, bool bo) {
			Renumeration demor = new Renumeration() {
				Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
				Employee = new Member() {
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "staff_member")
				},
				Amount = DbValueConverter.getDbValueToDecimalNullable(reader, "amount"),
				Description = DbValueConverter.getDbValueToString(reader, "description"),
				Type = (RnmTypes)DbValueConverter.getDbValueToInt(reader, "type"),
				Year = DbValueConverter.getDbValueToDateTimeNullable(reader, "year")
			};
			return demor;
		}
	}
}
