/*
 * Moves resource and module authorization data between domain objects and SQL Server stored
 * procedures. Each method builds a SqlCommand on the connection from the inherited Db and binds
 * parameters taken from the objects passed in. Reads copy each reader row into a fresh Resource,
 * Module or ResourceExtraData, and writes return the ExecuteNonQuery count. Reads run on the
 * connection alone. The writes (both Save overloads and the four qualification calls) also enlist
 * Db.getTransaction(), so commit or rollback stays with whoever owns that Db. Resources always
 * come back with empty qualification lists, and zone and category qualifications are only written
 * or deleted here, one resource-module-item triple per call.
 */
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Auth.Authorizations;
using Intranet.Model.Domain.Auth.Authorizations.Qualifications;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.ZoneGeografiche;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Helper.Dao.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;


namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Implements IResourcesDao on top of BaseDaoSp, whose Db member supplies the connection and
    /// transaction used by every method. The class declares no fields, so it keeps no state between
    /// calls.
    /// </summary>
    public class ResourcesDaoSp : BaseDaoSp,  IResourcesDao
    {
        /// <summary>
        /// Both constructors pass their argument straight to the base class: one takes a connection
        /// manager typed to SqlConnection and SqlTransaction, the other an IConnectionReaper. How
        /// each becomes Db is decided in BaseDaoSp.
        /// </summary>
        public ResourcesDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db) : base(db) { }
        public ResourcesDaoSp(IConnectionReaper db): base(db) { }

        /// <summary>
        /// Searches resources by name through SP_ACL_Resources_FIND. The name is converted by
        /// DbValueConverter before binding, and how it matches is decided by the procedure.
        /// </summary>
        public ListResources List(Resource res)
        {
          SqlCommand cmd = null;
          cmd = new SqlCommand("SP_ACL_Resources_FIND", Db.getConnection());
          cmd.Parameters.Add("@Name", SqlDbType.NVarChar);
          cmd.Parameters["@Name"].Value = DbValueConverter.getDbValueFromString(res.Name);
          cmd.CommandType = CommandType.StoredProcedure;
          
          using SqlDataReader dr = cmd.ExecuteReader();
          ListResources ret = new ListResources();
          while (dr.Read())
          {
            // Id_Parent is fixed at 0 and both qualification lists start empty, because they are
            // not read from this result set. Only Get(Resource) fills Id_Parent from the database.
            Resource r = new Resource
            {
              Id = DbValueConverter.getDbValueToDecimal(dr, "Resource_Id"),
              Name = DbValueConverter.getDbValueToString(dr, "Resource_Name"),
              Description = DbValueConverter.getDbValueToString(dr, "Resource_Description"),
              Order = DbValueConverter.getDbValueToString(dr, "Resource_Order"),
              Photo = DbValueConverter.getDbValueToString(dr, "Resource_Photo"),
              Id_Parent = 0,
              ZoneQualifications = new ListZoneQualifications(),
              CategoryQualifications = new ListCategoryQualifications()
            };
            ret.Add(r);
          }
          dr.Close();
          return ret;
        }
        /// <summary>
        /// Lists the resources tied to a user through SP_PROFILE_Users_Resources_LIST. Unlike List,
        /// the username is bound as it stands, without DbValueConverter. Rows map exactly as in
        /// List, with the same Resource_ column names and the same fixed Id_Parent and empty
        /// qualification lists.
        /// </summary>
        public ListResources ListByUsername(Model.Domain.Auth.User usr)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_PROFILE_Users_Resources_LIST", Db.getConnection());
            cmd.Parameters.Add("@Username", SqlDbType.NVarChar);
            cmd.Parameters["@Username"].Value = usr.Username;
            cmd.CommandType = CommandType.StoredProcedure;
          
            using SqlDataReader dr = cmd.ExecuteReader();
            ListResources ret = new ListResources();
            while (dr.Read())
            {
              Resource r = new Resource
              {
                  Id = DbValueConverter.getDbValueToDecimal(dr, "Resource_Id"),
                  Name = DbValueConverter.getDbValueToString(dr, "Resource_Name"),
                  Description = DbValueConverter.getDbValueToString(dr, "Resource_Description"),
                  Order = DbValueConverter.getDbValueToString(dr, "Resource_Order"),
                  Photo = DbValueConverter.getDbValueToString(dr, "Resource_Photo"),
                  Id_Parent = 0,
                  ZoneQualifications = new ListZoneQualifications(),
                  
                  CategoryQualifications = new ListCategoryQualifications()
              };
              ret.Add(r);
            }
            dr.Close();
            return ret;
        }
        /// <summary>
        /// Lists a user's resources for one module. This procedure's columns are named Id, Name,
        /// Description, Order and Photo instead of the Resource_ prefixed names the other resource
        /// reads use, so the mapping below follows its own column names. The result is a plain
        /// List&lt;Resource&gt;, not a ListResources.
        /// </summary>
        public List<Resource> ListByUsernameAndModule(Model.Domain.Auth.User usr, Model.Domain.Auth.Module mod, bool onlyactive)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("sp_resources_byUserModule_list", Db.getConnection());
            cmd.Parameters.Add("@module_id", SqlDbType.Decimal);
            cmd.Parameters.Add("@module_active", SqlDbType.SmallInt);
            cmd.Parameters.Add("@user_name", SqlDbType.NVarChar);
            cmd.Parameters["@module_id"].Value = mod.Id;
            // The flag is sent in a SmallInt as 1, or as NULL for false (getDbValueFromInt writes
            // 0 as NULL); 1 asks the procedure for active modules only.
            cmd.Parameters["@module_active"].Value = DbValueConverter.getDbValueFromInt(onlyactive ? 1 : 0);
            cmd.Parameters["@user_name"].Value = usr.Username;
            cmd.CommandType = CommandType.StoredProcedure;
          
            using SqlDataReader dr = cmd.ExecuteReader();
            List<Resource> ret = new List<Resource>();
            while (dr.Read())
            {
              Resource r = new Resource
              {
                  Id = DbValueConverter.getDbValueToDecimal(dr, "Id"),
                  Name = DbValueConverter.getDbValueToString(dr, "Name"),
                  Description = DbValueConverter.getDbValueToString(dr, "Description"),
                  Order = DbValueConverter.getDbValueToString(dr, "Order"),
                  Photo = DbValueConverter.getDbValueToString(dr, "Photo"),
                  Id_Parent = 0,
                  ZoneQualifications = new ListZoneQualifications(),
                  CategoryQualifications = new ListCategoryQualifications()
              };
              ret.Add(r);
            }
            dr.Close();
            return ret;
        }

        /// <summary>
        /// Loads one resource by id. It is the only read here that fills Id_Parent from the
        /// database. It returns null when the procedure yields no row, and only the first row is
        /// read if there are several.
        /// </summary>
        public Resource Get(Resource res)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_ACL_Resources_Dati", Db.getConnection());
            // The parameter is declared NVarChar while res.Id is numeric, so the id is sent as
            // text and the procedure works with that text form.
            cmd.Parameters.Add("@Resource_Id", SqlDbType.NVarChar);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader dr = cmd.ExecuteReader();
            Resource ret = null;
            if (dr.Read())
            {
                // Id is copied from the argument rather than read back, so the returned object
                // carries exactly the id the caller asked for.
                ret = new Resource
                {
                    Id = res.Id,
                    Name = DbValueConverter.getDbValueToString(dr, "Resource_Name"),
                    Description = DbValueConverter.getDbValueToString(dr, "Resource_Description"),
                    Order = DbValueConverter.getDbValueToString(dr, "Resource_Order"),
                    Id_Parent = DbValueConverter.getDbValueToDecimal(dr, "Resource_Id_Parent"),
                    Photo = DbValueConverter.getDbValueToString(dr, "Resource_Photo"),
                    ZoneQualifications = new ListZoneQualifications(),
                    CategoryQualifications = new ListCategoryQualifications()
                };
            };
            dr.Close();
            return ret;
        }

        /// <summary>
        /// Reads extra registry data for the resource referenced by res.Resource. Only
        /// res.Resource.Id is used from the argument, so res.Resource must be set. It returns null
        /// when there is no row.
        /// </summary>
        public ResourceExtraData GetExtraData(ResourceExtraData res)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_resources_extra_data_GET", Db.getConnection());
            cmd.Parameters.Add("@resource", SqlDbType.NVarChar);
            cmd.Parameters["@resource"].Value = res.Resource.Id;
            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader dr = cmd.ExecuteReader();
            ResourceExtraData ret = null;
            if (dr.Read())
            {
                // Both ids are read with the nullable converter. The nested Resource carries only
                // its id, and its other fields stay at their defaults.
                ret = new ResourceExtraData
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(dr, "id"),
                    Resource = new Resource { Id = DbValueConverter.getDbValueToDecimalNullable(dr, "resource") },
                    OfficialName = DbValueConverter.getDbValueToString(dr, "official_name"),
                    FiscalCode = DbValueConverter.getDbValueToString(dr, "fiscal_code")
                };
            };
            dr.Close();
            return ret;
        }

        /// <summary>
        /// Writes a resource through SP_AUTHORIZATION_Resources_REG inside the current transaction.
        /// Id and Id_Parent go through the nullable-decimal converter and the text fields through
        /// the string converter. The procedure receives the same parameters for a new or an
        /// existing resource, so any insert-or-update choice is made there.
        /// </summary>
        public int Save(Resource res)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Resources_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Name", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Description", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Order", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Photo", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Id_Parent", SqlDbType.Decimal);
            cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(res.Id);
            cmd.Parameters["@Name"].Value = DbValueConverter.getDbValueFromString(res.Name);
            cmd.Parameters["@Description"].Value = DbValueConverter.getDbValueFromString(res.Description);
            cmd.Parameters["@Order"].Value = DbValueConverter.getDbValueFromString(res.Order);
            cmd.Parameters["@Photo"].Value = DbValueConverter.getDbValueFromString(res.Photo);
            cmd.Parameters["@Id_Parent"].Value = DbValueConverter.getDbValueFromDecimalNullable(res.Id_Parent);
            // ExecuteNonQuery returns the number of rows affected, or -1 when the procedure
            // suppresses row counts, so callers should not treat -1 alone as a failure.
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Uses Save's procedure and parameters unchanged, so any change to how a resource is
        /// written belongs in Save and affects both calls.
        /// </summary>
        public int Update(Resource res)
        {
            return this.Save(res);
        }


        public List<Module> ListModules(Module mod)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_AUTHORIZATION_Modules_LIST", Db.getConnection());
            cmd.Parameters.Add("@Name", SqlDbType.NVarChar);
            cmd.Parameters["@Name"].Value = DbValueConverter.getDbValueFromString(mod.Denominazione);
            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader dr = cmd.ExecuteReader();
            List<Module> ret = new List<Module>();
            while (dr.Read())
            {
                Module m = new Module
                {
                    Id = DbValueConverter.getDbValueToDecimal(dr, "Id"),
                    Denominazione = DbValueConverter.getDbValueToString(dr, "Denominazione"),
                    Descrizione = DbValueConverter.getDbValueToString(dr, "Descrizione")
                };
                ret.Add(m);
            }
            dr.Close();
            return ret;

        }

        /// <summary>
        /// Loads one module by id. Unlike the other single-row reads, it returns a new empty Module
        /// instead of null when no row comes back, so callers must inspect its fields rather than
        /// test for null.
        /// </summary>
        public Module GetModule(Module mod)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_AUTHORIZATION_Modules_VIS", Db.getConnection());
            cmd.Parameters.Add("@Id", SqlDbType.NVarChar);
            cmd.Parameters["@Id"].Value = mod.Id;
            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader dr = cmd.ExecuteReader();
            Module ret = new Module();
            if (dr.Read())
            {
                ret = new Module
                {
                    Id = DbValueConverter.getDbValueToDecimal(dr, "Id"),
                    Denominazione = DbValueConverter.getDbValueToString(dr, "Denominazione"),
                    Descrizione = DbValueConverter.getDbValueToString(dr, "Descrizione")
                };
            }
            dr.Close();
            return ret;
        }

        /// <summary>
        /// Lists the modules linked to one resource, with the link row's own id (IdResXMod), its
        /// status and its activation and termination dates. These are the same fields that
        /// Save(Module, Resource) writes back.
        /// </summary>
        public List<Module> ListModulesInResource(Resource res)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_AUTHORIZATION_Resources_X_ModulesByIds_LIST", Db.getConnection());
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader dr = cmd.ExecuteReader();
            List<Module> ret = new List<Module>();
            while (dr.Read())
            {
              Module m = new Module
              {
                Id = DbValueConverter.getDbValueToDecimal(dr, "Id"),
                IdResXMod = DbValueConverter.getDbValueToDecimal(dr, "Id_ResXMod"),
                Status = (Module.ModuleStatus)DbValueConverter.getDbValueToInt(dr, "Status"),
                DateActivation = DbValueConverter.getDbValueToDateTime(dr, "Date_Activation"),
                DateTermination = DbValueConverter.getDbValueToDateTime(dr, "Date_Termination"),
                Denominazione = DbValueConverter.getDbValueToString(dr, "Denominazione"),
                Descrizione = DbValueConverter.getDbValueToString(dr, "Descrizione")
              };
              ret.Add(m);
            }
            dr.Close();
            return ret;
        }

        /// <summary>
        /// Restituisce tutti i moduli, valorizzando per completezza
        /// anche dati di decodifica e di relazione con la risorsa
        /// </summary>
        public List<Module> ListAllModulesAndModulesInResource(Resource res)
        {
          SqlCommand cmd = null;
          cmd = new SqlCommand("SP_AUTHORIZATION_AllModules_Resources_X_Modules_ByIds_LIST", Db.getConnection());
          cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
          cmd.Parameters["@Resource_Id"].Value = res.Id;
          cmd.CommandType = CommandType.StoredProcedure;
          
          using SqlDataReader dr = cmd.ExecuteReader();
          List<Module> ret = new List<Module>();
          while (dr.Read())
          {
            // Rows are mapped exactly as in ListModulesInResource, so both readers must change
            // together if the link columns change.
            Module m = new Module
            {
              Id = DbValueConverter.getDbValueToDecimal(dr, "Id"),
              IdResXMod = DbValueConverter.getDbValueToDecimal(dr, "Id_ResXMod"),
              Status = (Module.ModuleStatus)DbValueConverter.getDbValueToInt(dr, "Status"),
              DateActivation = DbValueConverter.getDbValueToDateTime(dr, "Date_Activation"),
              DateTermination = DbValueConverter.getDbValueToDateTime(dr, "Date_Termination"),
              Denominazione = DbValueConverter.getDbValueToString(dr, "Denominazione"),
              Descrizione = DbValueConverter.getDbValueToString(dr, "Descrizione")
            };
            ret.Add(m);
          }
          dr.Close();
          return ret;
        }

        /// <summary>
        /// Fetches the link between one module and one resource, or null when the procedure returns
        /// no row. Id comes from the module argument, and every other field comes from the link
        /// row.
        /// </summary>
        public Module Get(Module module, Resource res)
        {
            SqlCommand cmd = null;
            cmd = new SqlCommand("SP_AUTHORIZATION_Resources_X_ModulesByIds_VIS", Db.getConnection());
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters["@Module_Id"].Value = module.Id;
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.CommandType = CommandType.StoredProcedure;

            using SqlDataReader dr = cmd.ExecuteReader();
            Module mod = null;
            if (dr.Read())
            {
                mod = new Module
                {
                  Id = module.Id,
                  IdResXMod = DbValueConverter.getDbValueToDecimal(dr, "Id_ResXMod"),
                  Status = (Module.ModuleStatus)DbValueConverter.getDbValueToInt(dr, "Status"),
                  DateActivation = DbValueConverter.getDbValueToDateTime(dr, "Date_Activation"),
                  DateTermination = DbValueConverter.getDbValueToDateTime(dr, "Date_Termination"),
                  Denominazione = DbValueConverter.getDbValueToString(dr, "Denominazione"),
                  Descrizione = DbValueConverter.getDbValueToString(dr, "Descrizione")
                };
            };
            dr.Close();
            return mod;
        }

        /// <summary>
        /// Writes a resource-module link row in the current transaction. IdResXMod goes through the
        /// non-nullable decimal converter, while the resource and module ids use the nullable one.
        /// res may be null, in which case res?.Id yields null before conversion; Update(Module)
        /// relies on this.
        /// </summary>
        public int Save(Module mod, Resource res)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Resources_X_Modules_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@ResXMod_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Status", SqlDbType.Int);
            cmd.Parameters.Add("@Date_Activation", SqlDbType.DateTime);
            cmd.Parameters.Add("@Date_Termination", SqlDbType.DateTime);

            cmd.Parameters["@ResXMod_Id"].Value = DbValueConverter.getDbValueFromDecimal(mod.IdResXMod);
            cmd.Parameters["@Resource_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(res?.Id);
            cmd.Parameters["@Module_Id"].Value = DbValueConverter.getDbValueFromDecimalNullable(mod.Id);
            // The ModuleStatus value is assigned as an enum, and ADO.NET sends its underlying
            // integer for the Int parameter. This is the reverse of the cast done when reading
            // Status.
            cmd.Parameters["@Status"].Value = mod.Status;
            // Both dates pass through DbValueConverter, so the procedure receives the converter's
            // database form of each date rather than the raw DateTime.
            cmd.Parameters["@Date_Activation"].Value = DbValueConverter.getDbValueFromDateTime(mod.DateActivation);
            cmd.Parameters["@Date_Termination"].Value = DbValueConverter.getDbValueFromDateTime(mod.DateTermination);

            return cmd.ExecuteNonQuery();
        }

        public int Update(Module mod)
        {
            return Save(mod, null);
        }
        /// <summary>
        /// Registers one zone qualification for a resource-module pair in the current transaction.
        /// Each call handles a single zone, so setting several means one call per zone. All three
        /// ids are bound directly, without DbValueConverter.
        /// </summary>
        public int SaveZoneQualification(Resource res, Module mod, ZonaGeografica zone)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Resources_Zone_Qualification_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Zone_Id", SqlDbType.Decimal);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Zone_Id"].Value = zone.Id;
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Removes one zone qualification, taking the same three ids as SaveZoneQualification and
        /// running in the current transaction. The returned count follows the same ExecuteNonQuery
        /// rule as the other writes.
        /// </summary>
        public int DelZoneQualification(Resource res, Module mod, ZonaGeografica zone)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Resources_Zone_Qualification_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Zone_Id", SqlDbType.Decimal);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Zone_Id"].Value = zone.Id;
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Registers one category qualification for a resource-module pair in the current
        /// transaction, one category per call. The ids are bound directly, as in the zone variant.
        /// </summary>
        public int SaveCategoryQualification(Resource res, Module mod, Categoria cat)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Resources_Category_Qualification_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Category_Id", SqlDbType.Decimal);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Category_Id"].Value = cat.Id;
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Removes one category qualification, taking the same three ids as
        /// SaveCategoryQualification and enlisting the current transaction, so a batch of deletes
        /// and saves commits or rolls back together.
        /// </summary>
        public int DelCategoryQualification(Resource res, Module mod, Categoria cat)
        {
            SqlCommand cmd = new SqlCommand("SP_AUTHORIZATION_Resources_Category_Qualification_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Resource_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Module_Id", SqlDbType.Decimal);
            cmd.Parameters.Add("@Category_Id", SqlDbType.Decimal);
            cmd.Parameters["@Resource_Id"].Value = res.Id;
            cmd.Parameters["@Module_Id"].Value = mod.Id;
            cmd.Parameters["@Category_Id"].Value = cat.Id;
            return cmd.ExecuteNonQuery();
        }

    }
}
