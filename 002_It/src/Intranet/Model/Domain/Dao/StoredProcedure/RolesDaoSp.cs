using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Dao;

using It.Garvanex.Db.Documentale.Model.Domain.Auth;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Helper.Dao.Sql;

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
	/// <summary>
	/// Data access object specification for the <see cref="Role" />
	/// object using Stored Procedure
	/// </summary>
	public class RolesDaoSp : BaseDaoSp, IRolesDao
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="db">Enable to use active connections against the DB SQL</param>
		public RolesDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
			: base(db)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="db">Enable to use an existing connection against the DB SQL</param>
		public RolesDaoSp(IConnectionReaper db)
			: base(db)
		{
		}

		
		/// <summary>
		/// Inserisce un permesso generico
		/// </summary>
		/// <param name="p"><see cref="Permission"></see> permesso</param>
		public int AddPermission(Permission p)
		{
			// Grants a permission to a user or a role on a resource and module. It returns the
			// ExecuteNonQuery count, which depends on the procedure's NOCOUNT setting.
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Permissions_ADD");
			cmd.CommandType = CommandType.StoredProcedure;

			// All five parameters are declared, even those that will be NULL, so the procedure
			// always receives the full set.
			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Rolename", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);


			// When the role has a name, the role is identified by name and @Role_Id is sent as
			// NULL; only a role with a null name is identified by its Id. Both fields are never
			// sent together, so the procedure gets one role key or the other.
			if (p.Role.Denominazione != null)
			{
				cmd.Parameters["@Rolename"].Value = DbValueConverter.getDbValueFromString(p.Role.Denominazione);
				cmd.Parameters["@Role_Id"].Value = System.DBNull.Value;
			}
			else
			{
				cmd.Parameters["@Rolename"].Value = System.DBNull.Value;
				cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			}
			// Username, Resource, Role and Module are dereferenced without checks. Each of them
			// must be non-null on the Permission, or a NullReferenceException is thrown before any
			// database call.
			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);

			cmd.Connection = Db.getConnection();
			cmd.Transaction = Db.getTransaction();
			
			return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Elimina il permesso generico del ruolo o utente
		/// </summary>
		/// <param name="p"><see cref="Permission"></see> permesso</param>
		public int RemovePermission(Permission p)
		{
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Users_Permissions_DEL");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Rolename", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);

			// Same rule as AddPermission: a non-null role name wins over the Id, and the unused
			// key is sent as DBNull. Keep both methods in step so a permission added by name can
			// be removed the same way.
			if (p.Role.Denominazione != null)
			{
				cmd.Parameters["@Rolename"].Value = DbValueConverter.getDbValueFromString(p.Role.Denominazione);
				cmd.Parameters["@Role_Id"].Value = System.DBNull.Value;
			}
			else
			{
				cmd.Parameters["@Rolename"].Value = System.DBNull.Value;
				cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			}
			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);

			cmd.Connection = Db.getConnection();
			cmd.Transaction = Db.getTransaction();
			
			return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Restituisce tutti i ruoli assegnati alla risorsa e a tutti gli utenti
		/// del ruolo specificato o ad un determinato utente
		/// </summary>
		/// <param name="p">Permesso di Ruolo o utente</param>
		/// <param name="active">Booleano che stabilisce se listare i moduli attivi(true) o non attivi(false)</param>
		/// <returns>Un Genric List di <see cref="Permission" /></returns>
		public List<Permission> List(Permission p, bool active)
		{
			// Lists permissions filtered by any mix of user, role, resource and module. The rows
			// are built by CompilePermissionFromReader, so the result set must expose the columns
			// that method reads.
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Permissions_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Active", SqlDbType.SmallInt);

			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);
			// The flag is sent as SmallInt 1, or NULL for false (getDbValueFromInt writes 0 as NULL).
			cmd.Parameters["@Module_Active"].Value = DbValueConverter.getDbValueFromInt(active ? 1 : 0);

			cmd.Connection = Db.getConnection();
			// The reader must be closed before another command runs on the same connection. It is
			// closed after the loop, or disposed when reading throws.
			using SqlDataReader reader = cmd.ExecuteReader();

			List<Permission> permissions = new List<Permission>();
			while (reader.Read())
			{
				Permission obj = CompilePermissionFromReader(reader);
				permissions.Add(obj);
			}
			reader.Close();

			return permissions;
		}


		/// <summary>
		/// Restituisce tutti i ruoli assegnati alla risorsa e a tutti gli utenti
		/// del ruolo specificato o ad un determinato utente
		/// </summary>
		/// <param name="p">Permesso di Ruolo o utente</param>
		/// <param name="active">Booleano che stabilisce se listare i moduli attivi(true) o non attivi(false)</param>
		/// <returns>Un Generic List di <see cref="Permission" /></returns>
		public List<Permission> ListWithResource(Permission p, bool active)
		{
			// Same filters as List, but the rows carry resource details under the r_ column names
			// read by CompilePermissionWithResourceFromReader.
			SqlCommand cmd = new SqlCommand("SP_permissions_with_resource_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Active", SqlDbType.SmallInt);

			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);
			cmd.Parameters["@Module_Active"].Value = DbValueConverter.getDbValueFromInt(active ? 1 : 0);

			cmd.Connection = Db.getConnection();
			using SqlDataReader reader = cmd.ExecuteReader();

			List<Permission> permissions = new List<Permission>();
			while (reader.Read())
			{
				Permission obj = CompilePermissionWithResourceFromReader(reader);
				permissions.Add(obj);
			}
			reader.Close();

			return permissions;
		}
		
		/// <summary>
		/// Restituisce tutti gli utenti assegnati alla risorsa e a tutti i suoi ruoli o applicazioni specificato o ad un
		/// determinato utente
		/// </summary>
		/// <param name="p">Permesso di Ruolo o utente</param>
		/// <param name="active">Booleano che stabilisce se listare i moduli attivi(true) o non attivi(false)</param>
		/// <returns>Un Generic List di <see cref="Permission" /></returns>
		public List<Permission> ListWithAllNoRoles(Permission p, bool active)
		{
			// Rows come with u_, r_ and m_ column names and no role, matching
			// CompilePermissionWithAllNoRolesFromReader.
			SqlCommand cmd = new SqlCommand("SP_permissions_with_all_no_roles_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Active", SqlDbType.SmallInt);
			cmd.Parameters.Add("@Add_Garvanex", SqlDbType.SmallInt);
			cmd.Parameters.Add("@Add_Disabled", SqlDbType.SmallInt);

			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);
			cmd.Parameters["@Module_Active"].Value = DbValueConverter.getDbValueFromInt(active ? 1 : 0);
			// User flags become 1/NULL filters for the procedure (getDbValueFromInt writes 0 as
			// NULL). With a fresh User, both are sent as NULL.
			cmd.Parameters["@Add_Garvanex"].Value = DbValueConverter.getDbValueFromInt(p.User.IsGarvanex ? 1 : 0);
			// Disabled is sent from the filter user, not read from the rows.
			cmd.Parameters["@Add_Disabled"].Value = DbValueConverter.getDbValueFromInt(p.User.Disabled ? 1 : 0);

			cmd.Connection = Db.getConnection();
			using SqlDataReader reader = cmd.ExecuteReader();

			List<Permission> permissions = new List<Permission>();
			while (reader.Read())
			{
				Permission obj = CompilePermissionWithAllNoRolesFromReader(reader);
				permissions.Add(obj);
			}
			reader.Close();

			return permissions;

		}

		/// <summary>
		/// Restituisce tutti i moduli assegnati al ruolo
		/// </summary>
		/// <param name="role">Ruolo</param>
		/// <param name="mod">Moduli</param>
		/// <returns>Un Generic List di <see cref="Permission" /></returns>
		public List<Permission> List(Role role, Intranet.Model.Domain.Auth.Module mod)
		{
			// Each row becomes a Permission with only Role and Module filled in. User and Resource
			// are left unset, so callers must not dereference them.
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Roles_X_Modules_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);

			cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(role.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(mod.Id);

			cmd.Connection = Db.getConnection();
			using SqlDataReader reader = cmd.ExecuteReader();

			List<Permission> permissions = new List<Permission>();
			while (reader.Read())
			{
				// Role and Module Ids are read as nullable, so rows with no matching role or
				// module keep a null Id.
				Permission f = new Permission()
				{
					Role = new Role()
					{
						Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Role"),
						Denominazione = DbValueConverter.getDbValueToString(reader, "Name"),
						Descrizione = DbValueConverter.getDbValueToString(reader, "Description"),
					},
					Module = new Intranet.Model.Domain.Auth.Module()
					{
						Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Module"),
						Denominazione = DbValueConverter.getDbValueToString(reader, "Denominazione"),
						Descrizione = DbValueConverter.getDbValueToString(reader, "Descrizione")
					},
				};
				permissions.Add(f);
			}
			reader.Close();

			return permissions;
		}

		/// <summary>
		/// recupera la relazione RolesModule filtrando x utente ritornando anche la Resource
		/// </summary>
		/// <param name="user"><see cref="User" /> tipo utente</param>
		/// <returns><see cref="List{T}" /> con due filtri</returns>
		public List<Permission> FindAndList(User user)
		{
			// Empty Module, Resource and Role objects let List read their Ids without a null
			// reference. Their unset Ids reach the procedure through the converter, so only the
			// user filters the query.
			Permission p = new Permission()
			{
				Module = new Intranet.Model.Domain.Auth.Module(),
				Resource = new Resource(),
				Role = new Role(),
				User = user
			};

			// Only active modules are listed.
			return List(p, true);
		}
		
		/// <summary>
		/// Inserisce o Aggiorna le informazioni sul ruolo
		/// </summary>
		/// <param name="role"><see cref="Role" /></param>
		public int Save(Role role)
		{
			SqlParameter param_id = new SqlParameter("@Id", SqlDbType.Decimal);
			// InputOutput lets the same parameter carry an existing Id in and the stored Id back
			// out. A null Id on input is what the procedure receives for a new role.
			param_id.Direction = ParameterDirection.InputOutput;

			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Roles_REG");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add(param_id);
			cmd.Parameters.Add("@Name", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Description", SqlDbType.NVarChar);

			cmd.Parameters["@Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(role.Id);
			cmd.Parameters["@Name"].Value = DbValueConverter.getDbValueFromString(role.Denominazione);
			cmd.Parameters["@Description"].Value = DbValueConverter.getDbValueFromString(role.Descrizione);
			
			cmd.Connection = Db.getConnection();
			cmd.Transaction = Db.getTransaction();
			
			int res = cmd.ExecuteNonQuery();
			// After the call, @Id holds whatever the procedure wrote back. If it comes back as
			// NULL or not as a decimal, the role Id becomes 0 rather than null, so callers cannot
			// tell "not saved" from Id 0.
			role.Id = (param_id.Value as decimal?) ?? 0;
			return res;		
		}

		/// <summary>
		/// Elimina i ruoli per Rolename
		/// </summary>
		/// <param name="role">Instanza di ruolo</param>
		public int Delete(Role role)
		{
			SqlCommand cmd = null;

			// Deletion chooses the procedure by the role name. A non-null name deletes by name and
			// ignores the Id; only a role with a null name is deleted by Id.
			if (role.Denominazione != null)
			{
				cmd = new SqlCommand("SP_AUTHORIZATION_RolesByRolename_DEL");
				cmd.Parameters.Add("@Rolename", SqlDbType.NVarChar);
				cmd.Parameters["@Rolename"].Value = DbValueConverter.getDbValueFromString(role.Denominazione);
			}
			else
			{
				cmd = new SqlCommand("SP_AUTHORIZATION_Roles_DEL");
				cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
				cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(role.Id);
			}

			// This is set after the branch because the command object is created inside each
			// branch.
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Connection = Db.getConnection();
			cmd.Transaction = Db.getTransaction();
			
			return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Elenco di tutti i tipi di ruolo disponibili
		/// </summary>
		/// <param name="role"><see cref="Role" /></param>
		/// <returns>ritorna la lista dei ruoli</returns>
		public List<Role> List(Role role)
		{
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Roles_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Rolename", SqlDbType.NVarChar);
			cmd.Parameters["@Rolename"].Value = DbValueConverter.getDbValueFromString(role.Denominazione);

			cmd.Connection = Db.getConnection();
			using SqlDataReader reader = cmd.ExecuteReader();

			List<Role> roles = new List<Role>();
			while (reader.Read())
			{
				// Id is read with the non-nullable getter, so the Id column is expected in every
				// row.
				Role o = new Role()
				{
					Id = DbValueConverter.getDbValueToDecimal(reader, "Id"),
					Denominazione = DbValueConverter.getDbValueToString(reader, "Name"),
					Descrizione = DbValueConverter.getDbValueToString(reader, "Description")
				};
				roles.Add(o);
			}
			reader.Close();
			return roles;
		}

		/// <summary>
		/// Restituisce ruoli tramite i permessi per utente , risorsa, 
		/// applicazione e stabilisce se usare i moduli associati o associarli tutti
		/// </summary>
		/// <param name="p">It <see cref="Permission" /> tipo di permessi</param>
		/// <param name="allmodule">Booleano che stabilisce se tutti o quelli associati</param>
		public List<Role> ListByPermission(Permission p, bool allmodule)
		{
			SqlCommand cmd = new SqlCommand("SP_roles_by_permission_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			// This procedure uses lower-case parameter names. They must match its declaration.
			cmd.Parameters.Add("@username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@resource_id", SqlDbType.Decimal);
			cmd.Parameters.Add("@role_id", SqlDbType.Decimal);
			cmd.Parameters.Add("@module_id", SqlDbType.Decimal);
			cmd.Parameters.Add("@module_return_all", SqlDbType.SmallInt);

			cmd.Parameters["@username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@role_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			cmd.Parameters["@resource_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@module_id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);
			// A value of 1 asks for all modules, and NULL (false) asks only for the associated
			// ones, as the summary describes.
			cmd.Parameters["@module_return_all"].Value = DbValueConverter.getDbValueFromInt(allmodule ? 1 : 0);

			cmd.Connection = Db.getConnection();
			using SqlDataReader reader = cmd.ExecuteReader();

			List<Role> roles = new List<Role>();
			while (reader.Read())
			{
				Role o = new Role()
				{
					Id = DbValueConverter.getDbValueToDecimal(reader, "Id"),
					Denominazione = DbValueConverter.getDbValueToString(reader, "Name"),
					Descrizione = DbValueConverter.getDbValueToString(reader, "Description")
				};
				roles.Add(o);
			}
			reader.Close();
			return roles;
		}

		/// <summary>
		/// Ricerca la lista degli utenti associati al ruolo specificato
		/// </summary>
		/// <param name="role"><see cref="Role" /></param>
		/// <param name="user"><see cref="User" /></param>
		/// <returns>Restituisce la lista degli utenti</returns>	
		public List<User> FindAndList(Role role, User user)
		{
			// Connection and transaction are given in the constructor here, so this read joins the
			// current transaction. The List methods that set only Connection do not.
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_UsersInRoles_LIST", Db.getConnection(), Db.getTransaction());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Rolename", SqlDbType.NVarChar);

			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
			cmd.Parameters["@Rolename"].Value = DbValueConverter.getDbValueFromString(role.Denominazione);

			using SqlDataReader reader = cmd.ExecuteReader();
			List<User> users = new List<User>();
			while (reader.Read())
			{
				// False leaves Password and Answer empty, so this list never carries them.
				User obj = CompileUserFromReader(reader, false);
				users.Add(obj);
			}

			reader.Close();

			return users;
		}
		
		/// <summary>
		/// Ricerca la lista degli utenti associati alla risorsa e ai ruoli associati ad essa
		/// </summary>
		/// <param name="p"><see cref="Permission" /></param>
		/// <returns>Restituisce la lista degli utenti</returns>	
		public List<User> FindAndList(Permission p)
		{
			// Joins the current transaction, like FindAndList(Role, User) and FindAndList(User, Resource).
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_UsersInResourceAndInRole_LIST", Db.getConnection(), Db.getTransaction());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);

			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(p.User.Username);
			cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Role.Id);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Resource.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(p.Module.Id);

			using SqlDataReader reader = cmd.ExecuteReader();
			List<User> users = new List<User>();
			while (reader.Read())
			{
				User obj = CompileUserFromReader(reader, false);
				users.Add(obj);
			}
			reader.Close();

			return users;
		}
		
		/// <summary>
		/// Ricerca la lista delle rispettive associate al singolo utente
		/// </summary>
		/// <param name="user"><see cref="User" /></param>
		/// <param name="resource"><see cref="Resource" /></param>
		/// <returns>Restituisce la lista dei moduli e ricerca per utenza e resource</returns>
		public List<Permission> FindAndList(User user, Resource resource)
		{
			// The rows are read with CompilePermissionFromReader, so this procedure must return
			// Username, Role_Id, Resource_Id, Module_Id, Status and the two date columns.
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_RolesByUsernameAndResourceId_LIST", Db.getConnection(), Db.getTransaction());
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);

			cmd.Parameters["@Username"].Value = DbValueConverter.getDbValueFromString(user.Username);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(resource.Id);

			using SqlDataReader reader = cmd.ExecuteReader();
			List<Permission> roles = new List<Permission>();
			while (reader.Read())
			{
				Permission obj = CompilePermissionFromReader(reader);
				roles.Add(obj);
			}

			reader.Close();

			return roles;
		}

		/// <summary>
		/// Verifica se l'utenza è associata al ruolo specificato
		/// </summary>
		/// <param name="p">Permesso del Ruolo</param>
		/// <returns>Il numero dei permessi attivi trovati</returns>
		/// <remarks>Da non usare</remarks>
		public int IsInRole(Permission p)
		{
			// Counts only permissions on active modules. It runs the full list query just to get
			// its size.
			List<Permission> permissions = List(p, true);
			return permissions.Count();
		}

		/// <summary>
		/// Verifica se il ruolo specificato esiste
		/// </summary>
		/// <param name="role">Ruolo</param>
		/// <returns>Il valore restituito dall'esecuzione della procedura</returns>
		/// <remarks>Da non usare</remarks>
		public int IsRole(Role role)
		{
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Roles_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Rolename", SqlDbType.NVarChar);
			cmd.Parameters["@Rolename"].Value = DbValueConverter.getDbValueFromString(role.Denominazione);

			cmd.Connection = Db.getConnection();
			return cmd.ExecuteNonQuery();
		}
		
		/// <summary>
		/// Restituisce tutti i moduli assegnati al ruolo
		/// </summary>
		/// <param name="role">Ruolo</param>
		/// <param name="mod">Moduli</param>
		/// <param name="res">Risorse</param>
		/// <returns>Un Genric List di <see cref="RolesModule" /></returns>
		public List<It.Garvanex.Db.Documentale.Model.Domain.Auth.RolesModule> List(Role role, Intranet.Model.Domain.Auth.Module mod, Resource res)
		{
			// Like the role-and-module list, but restricted to a resource. The Module also gets
			// Status and activation dates.
			SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Roles_X_Modules_InResource_LIST");
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add("@Role_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
			cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);

			cmd.Parameters["@Role_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(role.Id);
			cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(mod.Id);
			cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(res.Id);

			cmd.Connection = Db.getConnection();
			using SqlDataReader reader = cmd.ExecuteReader();

			List<RolesModule> modules = new List<RolesModule>();
			while (reader.Read())
			{
				RolesModule o = new RolesModule()
				{
					Role = new Role()
					{
						Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Role"),
						Denominazione = DbValueConverter.getDbValueToString(reader, "Name"),
						Descrizione = DbValueConverter.getDbValueToString(reader, "Description")
					},
					Module = new Intranet.Model.Domain.Auth.Module()
					{
						Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id_Module"),
						Denominazione = DbValueConverter.getDbValueToString(reader, "Denominazione"),
						Descrizione = DbValueConverter.getDbValueToString(reader, "Descrizione"),
						Status = (Intranet.Model.Domain.Auth.Module.ModuleStatus)DbValueConverter.getDbValueToInt(reader, "Status"),
						DateActivation = DbValueConverter.getDbValueToDateTime(reader, "Date_Activation"),
						DateTermination = DbValueConverter.getDbValueToDateTime(reader, "Date_Termination")
					}
				};
				modules.Add(o);
			}
			reader.Close();
			return modules;
		}


		/// <summary>
		/// withsecuritydata decides whether Password and Answer are copied. When it is false they
		/// are set to an empty string, not null. Fields read with ToString become an empty string
		/// for DBNull.
		/// </summary>
		private User CompileUserFromReader(SqlDataReader reader, bool withsecuritydata)
		{
			// Disabled goes through bool.Parse on the text of the column. Any value whose text is
			// not "True" or "False" (in any letter case) throws a FormatException.
			return new User()
			{
				Username = reader["Username"].ToString(),
				Password = withsecuritydata ? reader["Password"].ToString() : "",
				Email = reader["Email"].ToString(),
				FiscalCode = reader["CF"].ToString(),
				Question = reader["Question"].ToString(),
				Answer = withsecuritydata ? reader["Answer"].ToString() : "",
				Disabled = bool.Parse(reader["Disabled"].ToString()),
				Approved = DbValueConverter.getDbValueToBoolean(reader, "Approved"),
				DateCreated = DbValueConverter.getDbValueToDateTime(reader, "Date_Created"),
				LastActivity = DbValueConverter.getDbValueToDateTime(reader, "Last_Activity"),
				LastLockout = DbValueConverter.getDbValueToDateTime(reader, "Last_Lockout"),
				LastPasswordChange = DbValueConverter.getDbValueToDateTime(reader, "Last_Password_Change"),
				LastLogin = DbValueConverter.getDbValueToDateTime(reader, "Last_Login"),
				Comment = reader["Comment"].ToString(),
				DatiAnagrafici = new Anagrafica()
				{
					Nome = reader["Nome"].ToString(),
					Cognome = reader["Cognome"].ToString(),
					CodiceFiscale = reader["CF"].ToString()
				},
				FailureAnswerAttempt = DbValueConverter.getDbValueToInt(reader, "Failed_Answer_Attempt"),
				FailureAnswerAttemptWindowStart = DbValueConverter.getDbValueToDateTime(reader, "Failed_Answer_Attempt_Window_Start"),
				FailurePasswordAttempt = DbValueConverter.getDbValueToInt(reader, "Failed_Password_Attempt"),
				FailurePasswordAttemptWindowStart = DbValueConverter.getDbValueToDateTime(reader, "Failed_Password_Attempt_Window_Start")
			};

		}

		/// <summary>
		/// Role_Id is read with the non-nullable getter while Resource_Id and Module_Id are
		/// nullable. Rows with no resource or module keep a null Id.
		/// </summary>
		private Permission CompilePermissionFromReader(SqlDataReader reader)
		{
			return new Permission()
			{
				User = new User() 
				{
					Username = DbValueConverter.getDbValueToString(reader, "Username")
				},
				Role = new Role()
				{
					Id = DbValueConverter.getDbValueToDecimal(reader, "Role_Id")
				},
				Resource = new Resource()
				{
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Resource_Id")
				},
				Module = new Intranet.Model.Domain.Auth.Module()
				{
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Module_Id"),
					Status = (Intranet.Model.Domain.Auth.Module.ModuleStatus)DbValueConverter.getDbValueToInt(reader, "Status"),
					DateActivation = DbValueConverter.getDbValueToDateTime(reader, "Date_Activation"),
					DateTermination = DbValueConverter.getDbValueToDateTime(reader, "Date_Termination")
				}
			};
		}

		/// <summary>
		/// Id_Parent is always set to 0 here, because the result set gives no parent column.
		/// </summary>
		private Permission CompilePermissionWithResourceFromReader(SqlDataReader reader)
		{
			return new Permission()
			{
				User = new User()
				{
					Username = DbValueConverter.getDbValueToString(reader, "Username")
				},
				Role = new Role()
				{
					Id = DbValueConverter.getDbValueToDecimal(reader, "Role_Id")
				},
				Resource = new Resource()
				{
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "r_id"),
					Name = DbValueConverter.getDbValueToString(reader, "r_name"),
					Description = DbValueConverter.getDbValueToString(reader, "r_description"),
					Order = DbValueConverter.getDbValueToString(reader, "r_order"),
					Photo = DbValueConverter.getDbValueToString(reader, "r_photo"),
					Id_Parent = 0
				},
				Module = new Intranet.Model.Domain.Auth.Module()
				{
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Module_Id"),
					Status = (Intranet.Model.Domain.Auth.Module.ModuleStatus)DbValueConverter.getDbValueToInt(reader, "Status"),
					DateActivation = DbValueConverter.getDbValueToDateTime(reader, "Date_Activation"),
					DateTermination = DbValueConverter.getDbValueToDateTime(reader, "Date_Termination")
				}
			};
		}

		/// <summary>
		/// No Role is set, so the returned Permission's Role is whatever Permission defaults to.
		/// Status and the date columns keep their unprefixed names, unlike the other columns in
		/// this row.
		/// </summary>
		private Permission CompilePermissionWithAllNoRolesFromReader(SqlDataReader reader)
		{
			return new Permission()
			{
				User = new User()
				{
					Id = DbValueConverter.getDbValueToDecimal(reader, "u_id"),
					Username = DbValueConverter.getDbValueToString(reader, "u_username"),
					FiscalCode = DbValueConverter.getDbValueToString(reader, "u_cf"),
					Email = DbValueConverter.getDbValueToString(reader, "u_email"),
					Approved = DbValueConverter.getDbValueToBoolean(reader, "u_approved"),
					Disabled = DbValueConverter.getDbValueToBoolean(reader, "u_disabled"),
					LastLogin = DbValueConverter.getDbValueToDateTime(reader, "u_lastlogin"),
				},
				
				Resource = new Resource() 
				{
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "r_id"),
					Name = DbValueConverter.getDbValueToString(reader, "r_name"),
					Description = DbValueConverter.getDbValueToString(reader, "r_description"),
					Order = DbValueConverter.getDbValueToString(reader, "r_order"),
					Photo = DbValueConverter.getDbValueToString(reader, "r_photo"),
					Id_Parent = 0
				},
				Module = new Intranet.Model.Domain.Auth.Module()
				{
					Id = DbValueConverter.getDbValueToDecimalNullable(reader, "m_id"),
					Denominazione = DbValueConverter.getDbValueToString(reader, "m_name"),
					Descrizione = DbValueConverter.getDbValueToString(reader, "m_description"),
					Status = (Intranet.Model.Domain.Auth.Module.ModuleStatus)DbValueConverter.getDbValueToInt(reader, "Status"),
					DateActivation = DbValueConverter.getDbValueToDateTime(reader, "Date_Activation"),
					DateTermination = DbValueConverter.getDbValueToDateTime(reader, "Date_Termination")	
				}
			};
		}
	}
}
