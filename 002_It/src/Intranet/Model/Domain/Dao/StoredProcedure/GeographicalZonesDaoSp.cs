/*
 * Reads geographical zones from SQL Server stored procedures and maps each result row to a
 * ZonaGeografica, or to IdDeno for the simple lists. Each query method builds a SqlCommand on
 * Db.getConnection(), binds its parameters, reads every row into a new list and rethrows any
 * SqlException unchanged. The authorization queries select zones by resource and module,
 * optionally also by username. Their ListWithChilds variants pass that list to LoadChilds, which
 * picks ListRegionChild, ListProvinceChild, ListUnionChild, ListAdministrativeElement or
 * ListSocialCulturalElement by each zone's type. Region and province lookups recurse downwards,
 * and the single-level lookups end in the shared List(zone, procedure) reader, one procedure call
 * per zone expanded.
 */
#region

using System.Collections.Generic;
using System.Data.SqlClient;
using It.Garvanex.Helper.Dao.Sql;
using It.Garvanex.Db.Model.Domain.Dao;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.View.Commons;

#endregion

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    public class GeographicalZonesDaoSp : BaseDaoSp, IGeographicalZonesDao
    {
        #region Constructors (2) 
        /// <summary>
        /// Both constructors forward their argument to BaseDaoSp unchanged, and the class declares
        /// no fields of its own.
        /// </summary>
        public GeographicalZonesDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        {
        }
        
        public GeographicalZonesDaoSp(IConnectionReaper db)
            : base(db)
        {
        }
        #endregion Constructors 
        #region Methods (14) 
        // Public Methods (14) 
        public List<IdDeno> List()
        {
            // Uses the same procedure and parameter name as the filtered overload below; the only
            // difference is the empty string passed as the filter value.
            return ListIdDeno("SP_DOC_Zone_Geografiche_LIST", "", "@denoPart");
        }

        public List<IdDeno> List(string denominazione)
        {
            return ListIdDeno("SP_DOC_Zone_Geografiche_LIST", denominazione, "@denoPart");
        }

        public List<ZonaGeografica> List(string commaseparatedtypeid, string deno)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                SqlCommand m_Command = new SqlCommand("SP_DOC_Zone_Geografiche_ByType_LIST", Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Denominazione", System.Data.SqlDbType.NVarChar);
                // All type ids go to the procedure as one NVarChar value, not as separate
                // parameters; nothing here splits, trims or checks the string.
                m_Command.Parameters.Add("@Commaseparatedtypeid", System.Data.SqlDbType.NVarChar);
                // Both strings pass through DbValueConverter instead of being assigned directly,
                // so its rule for null input decides what the procedure receives.
                m_Command.Parameters["@Denominazione"].Value = DbValueConverter.getDbValueFromString(deno);
                m_Command.Parameters["@Commaseparatedtypeid"].Value =
                    DbValueConverter.getDbValueFromString(commaseparatedtypeid);

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                // Lettura Risultati
                using SqlDataReader m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    // Denominazione and Descrizione use ToString, so a NULL column becomes an
                    // empty string, not null; Id and Id_Tipo are read through DbValueConverter.
                    var zonageografica = new ZonaGeografica
                    {
                        Id = DbValueConverter.getDbValueToDecimal(m_Reader, "Id"),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                m_Reader.Close();
            }
            catch (SqlException)
            {
                // A bare throw keeps the original stack trace; exceptions other than SqlException
                // are not caught here at all.
                throw;
            }
            return listZonaGeografica;
        }

        /// <summary>
        /// Richiede la lista delle zone in considerazione delle autorizzazioni della
        /// risorsa - che non è l'utente - su un modulo
        /// </summary>
        /// <param name="resource">Risorsa che ha le autorizzazioni</param>
        /// <param name="module">Modulo per le autorizzazioni</param>
        public List<ZonaGeografica> ListWithChilds(Resource resource, Module module)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                // Same procedure as List(Resource, Module), but this variant reads Id through
                // DbValueConverter and then expands the result with LoadChilds.
                var m_Command = new SqlCommand("SP_AUTHORIZATION_ZoneGeografiche_Resources_X_Module_LIST",
                    Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Resource_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters.Add("@Module_Id", System.Data.SqlDbType.Decimal);
                // resource and module are dereferenced without checks, so a null argument throws
                // NullReferenceException before the database is reached.
                m_Command.Parameters["@Resource_Id"].Value = resource.Id;
                m_Command.Parameters["@Module_Id"].Value = module.Id;

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                using var m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    var zonageografica = new ZonaGeografica
                    {
                        Id = DbValueConverter.getDbValueToDecimal(m_Reader, "Id"),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                // The reader must be closed before LoadChilds runs its own commands: a SqlClient
                // connection without multiple active result sets allows one open reader at a time.
                // The using declaration alone would dispose it only at the end of the try block,
                // after LoadChilds.
                m_Reader.Close();

                // LoadChilds appends to and returns the same list instance, so the directly
                // authorized zones stay first. For example, a province P and an administrative
                // zone A give [P, A, P's unions and their children, A's elements].
                listZonaGeografica = LoadChilds(listZonaGeografica);
                              
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }

        /// <summary>
        /// Richiede la lista delle zone geografiche in base agli accessi dell'utente coinvolto con
        /// con il consenso della risorsa passata in input
        /// </summary>
        public List<ZonaGeografica> ListWithChilds(User user, Resource resource, Module module)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                // The user is identified by Username, sent as text beside the two decimal ids, not
                // by an id.
                var m_Command = new SqlCommand("SP_AUTHORIZATION_ZoneGeografiche_Users_X_Resources_X_Module_ByUsername_LIST",
                    Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Username", System.Data.SqlDbType.NVarChar);                
                m_Command.Parameters.Add("@Resource_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters.Add("@Module_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters["@Username"].Value = user.Username;
                m_Command.Parameters["@Resource_Id"].Value = resource.Id;
                m_Command.Parameters["@Module_Id"].Value = module.Id;     
                
                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                using var m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    var zonageografica = new ZonaGeografica
                    {
                        Id = DbValueConverter.getDbValueToDecimal(m_Reader, "Id"),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                // Closed before LoadChilds for the same reason as in ListWithChilds(Resource,
                // Module).
                m_Reader.Close();

                // As in the resource-only variant, the returned list is the same instance, now
                // holding the authorized zones followed by their descendants.
                listZonaGeografica = LoadChilds(listZonaGeografica);
               
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }

        /// <summary>
        /// Appends the children of each zone to the same list it was given and returns that list,
        /// so the caller's list is changed in place. Children come after all the input zones,
        /// grouped by the type of the zone they descend from, in this order: regions, provinces,
        /// unions, administrative zones, social-cultural zones.
        /// </summary>
        public List<ZonaGeografica> LoadChilds(List<ZonaGeografica> list)
        {
            // Children go into one buffer per type instead of straight into list, because adding
            // to list while the foreach below enumerates it would throw InvalidOperationException.
            // The buffers also fix the order of the groups.
            var listReg = new List<ZonaGeografica>();
            var listProv = new List<ZonaGeografica>();
            var listUnion = new List<ZonaGeografica>();
            var listAdm = new List<ZonaGeografica>();
            var listSoc = new List<ZonaGeografica>();


            foreach (var item in list)
            {
                // Only regions, provinces, unions, administrative and social-cultural zones are
                // expanded; any other type adds no children. Regions and provinces are expanded
                // recursively with all = true, so a region brings in its provinces, their unions
                // and those unions' municipalities.
                if (item.Tipo == (int)TypeOfZones.Regioni)
                    listReg.AddRange(ListRegionChild(item, true));
                else if (item.Tipo == (int)TypeOfZones.Province)
                    listProv.AddRange(ListProvinceChild(item, true));
                else if (item.Tipo == (int)TypeOfZones.Unioni)
                    listUnion.AddRange(ListUnionChild(item));
                else if (item.Tipo == (int)TypeOfZones.Amministrative)
                    listAdm.AddRange(ListAdministrativeElement(item));
                else if (item.Tipo == (int)TypeOfZones.Socio_Culturali)
                    listSoc.AddRange(ListSocialCulturalElement(item));
            }

            // Duplicates are not removed: if the input holds a region and one of its provinces,
            // that province's unions appear in the region group and again in the province group.
            // An empty input returns the same empty list with no database calls.
            list.AddRange(listReg);
            list.AddRange(listProv);
            list.AddRange(listUnion);
            list.AddRange(listAdm);
            list.AddRange(listSoc);


            return list;
        }

        /// <summary>
        /// Returns only the zones the procedure lists for the resource and module, with no
        /// descendants; ListWithChilds(Resource, Module) is the expanding form of this query.
        /// </summary>
        public List<ZonaGeografica> List(Resource resource, Module module)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                var m_Command = new SqlCommand("SP_AUTHORIZATION_ZoneGeografiche_Resources_X_Module_LIST",
                    Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Resource_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters.Add("@Module_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters["@Resource_Id"].Value = resource.Id;
                m_Command.Parameters["@Module_Id"].Value = module.Id;

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                using var m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    // Here Id is parsed from its text form with decimal.Parse, which uses the
                    // current culture. A NULL Id turns into an empty string, and decimal.Parse
                    // then throws FormatException.
                    var zonageografica = new ZonaGeografica
                                             {
                                                 Id = decimal.Parse(m_Reader["Id"].ToString()),
                                                 Denominazione = m_Reader["Denominazione"].ToString(),
                                                 Descrizione = m_Reader["Descrizione"].ToString(),
                                                 Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                                             };
                    listZonaGeografica.Add(zonageografica);
                }
                m_Reader.Close();
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }

        /// <summary>
        /// Returns only the zones authorized for the user, resource and module, with no
        /// descendants; ListWithChilds(User, Resource, Module) is the expanding form.
        /// </summary>
        public List<ZonaGeografica> List(User user, Resource resource, Module module)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                // Same procedure and parameters as ListWithChilds(User, Resource, Module); only
                // the Id conversion and the missing LoadChilds step differ.
                var m_Command = new SqlCommand("SP_AUTHORIZATION_ZoneGeografiche_Users_X_Resources_X_Module_ByUsername_LIST", Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Username", System.Data.SqlDbType.NVarChar);
                m_Command.Parameters.Add("@Resource_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters.Add("@Module_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters["@Username"].Value = user.Username;
                m_Command.Parameters["@Resource_Id"].Value = resource.Id;
                m_Command.Parameters["@Module_Id"].Value = module.Id;

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                using var m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    var zonageografica = new ZonaGeografica
                    {
                        Id = decimal.Parse(m_Reader["Id"].ToString()),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                m_Reader.Close();
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }


        /// <summary>
        /// Questa funzione serve per estrarre tutte le regioni figlio di una zona geografica specifica
        /// </summary>
        public List<ZonaGeografica> ListRegionChild(ZonaGeografica zg, bool all)
        {
            // Each call costs one procedure call for the region, plus the calls made by the
            // recursion when all is true.
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                SqlCommand m_Command = new SqlCommand("SP_PROFILE_ZoneGeografiche_Region_Child_LIST", Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Zone_Id", System.Data.SqlDbType.Decimal);
                // Only zg.Id is sent; the other fields of zg are not read.
                m_Command.Parameters["@Zone_Id"].Value = zg.Id;

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                // Lettura Risultati
                using SqlDataReader m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    var zonageografica = new ZonaGeografica
                    {
                        Id = DbValueConverter.getDbValueToDecimal(m_Reader, "Id"),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                // Closing here, not at the end of the using scope, frees the connection's single
                // open reader before ListProvinceChild below runs its own command.
                m_Reader.Close();

                // When all is false, only the region's direct children (its provinces) are returned.
                if (all)
                {
                    // The loop runs over a ToArray snapshot because AddRange grows
                    // listZonaGeografica inside the loop, and enumerating the live list would
                    // throw. Only the provinces read from the procedure are expanded, not the
                    // zones appended here. The result holds all provinces first, then each
                    // province's unions followed by their municipalities.
                    foreach (var z in listZonaGeografica.ToArray())
                    {
                        // Example: a region with provinces P1 and P2, where P1 has union U1 and U1
                        // has children C1 and C2, gives [P1, P2, U1, C1, C2] plus P2's results.
                        // With 10 provinces of 5 unions each, that is 1 + 10 + 50 = 61 procedure
                        // calls.
                        listZonaGeografica.AddRange(ListProvinceChild(z, true));
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }

        /// <summary>
        /// Questa funzione serve per estrarre tutte le province figlio di una zona geografica specifica
        /// </summary>
        public List<ZonaGeografica> ListProvinceChild(ZonaGeografica zg, bool all)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                // Same read-then-expand pattern as ListRegionChild, one level lower.
                SqlCommand m_Command = new SqlCommand("SP_PROFILE_ZoneGeografiche_Province_Child_LIST", Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Zone_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters["@Zone_Id"].Value = zg.Id;

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                // Lettura Risultati
                using SqlDataReader m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    var zonageografica = new ZonaGeografica
                    {
                        Id = DbValueConverter.getDbValueToDecimal(m_Reader, "Id"),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                // Must stay before the loop below for the same single-open-reader reason as in
                // ListRegionChild.
                m_Reader.Close();

                // When all is false, only the province's direct children (its unions) are returned.
                if (all)
                {
                    // The loop uses a snapshot for the same reason as in ListRegionChild. Only the
                    // unions read from the procedure are expanded into their municipalities, which
                    // are appended after all the unions.
                    foreach (var z in listZonaGeografica.ToArray())
                    {
                        // Example: a province with unions U1 and U2, where U1 has children C1 and
                        // C2, returns [U1, U2, C1, C2] plus U2's children, at a cost of one call
                        // for the province and one per union.
                        listZonaGeografica.AddRange(ListUnionChild(z));
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }

        /// <summary>
        /// Questa funzione serve per estrarre tutte le unioni figlio di una zona geografica specifica
        /// </summary>
        public List<ZonaGeografica> ListUnionChild(ZonaGeografica zg)
        {
            // The municipalities returned are the leaf level: no recursion follows them.
            return List(zg, "SP_PROFILE_ZoneGeografiche_Union_Child_LIST");
        }

        /// <summary>
        /// Single-level lookup through the shared reader with no recursion, so LoadChilds adds
        /// exactly the rows this procedure returns for an administrative zone.
        /// </summary>
        public List<ZonaGeografica> ListAdministrativeElement(ZonaGeografica zg)
        {
            return List(zg, "SP_PROFILE_ZoneGeografiche_Administrative_LIST");
        }

        /// <summary>
        /// Single-level lookup like ListAdministrativeElement, used by LoadChilds for
        /// social-cultural zones.
        /// </summary>
        public List<ZonaGeografica> ListSocialCulturalElement(ZonaGeografica zg)
        {
            return List(zg, "SP_PROFILE_ZoneGeografiche_SocialCultural_LIST");
        }

        public List<ZonaGeografica> List(ZonaGeografica zg, string storedprocedure)
        {
            var listZonaGeografica = new List<ZonaGeografica>();
            try
            {
                // storedprocedure becomes the command text under CommandType.StoredProcedure, so
                // it must be a procedure name, not a SQL statement.
                SqlCommand m_Command = new SqlCommand(storedprocedure, Db.getConnection());
                // Parametri IN
                m_Command.Parameters.Add("@Zone_Id", System.Data.SqlDbType.Decimal);
                m_Command.Parameters["@Zone_Id"].Value = zg.Id;

                m_Command.CommandType = System.Data.CommandType.StoredProcedure;

                // Lettura Risultati
                using SqlDataReader m_Reader = m_Command.ExecuteReader();
                // Rows are added in the order the procedure returns them; no sorting or filtering
                // happens here.
                while (m_Reader.Read())
                {
                    var zonageografica = new ZonaGeografica
                    {
                        Id = DbValueConverter.getDbValueToDecimal(m_Reader, "Id"),
                        Denominazione = m_Reader["Denominazione"].ToString(),
                        Descrizione = m_Reader["Descrizione"].ToString(),
                        Tipo = DbValueConverter.getDbValueToDecimal(m_Reader, "Id_Tipo")
                    };
                    listZonaGeografica.Add(zonageografica);
                }
                m_Reader.Close();
            }
            catch (SqlException)
            {
                throw;
            }
            return listZonaGeografica;
        }
        #endregion Methods 
    }
}
