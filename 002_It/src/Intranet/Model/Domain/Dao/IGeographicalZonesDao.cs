/*
 * Declares geographical zone data access with the same shape as the category contract: id-and-name
 * lists, name searches, and ZonaGeografica lists scoped to a resource and module, optionally for a
 * user.
 */
using System.Collections.Generic;

using System.Data.SqlClient;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Dao;
using Intranet.Model.Domain.Contesti;
using Intranet.Model.View.Commons;
using Intranet.Model.Domain.Auth;

namespace Intranet.Model.Domain.Dao
{
    public interface IGeographicalZonesDao
    {
        List<IdDeno> List();
        List<IdDeno> List(string denominazione);
        /// <summary>
        /// Takes the zone type ids joined into one comma-separated string, plus a name to match.
        /// </summary>
        List<ZonaGeografica> List(string commaseparatedtypeid, string deno);        
        List<ZonaGeografica> ListWithChilds(Resource resource, Module module);
        List<ZonaGeografica> ListWithChilds(User user, Resource resource, Module module);
        List<ZonaGeografica> List(Resource resource, Module module);
        List<ZonaGeografica> List(User user, Resource resource, Module module);
    }
}
