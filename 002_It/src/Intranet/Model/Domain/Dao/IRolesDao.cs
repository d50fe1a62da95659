/*
 * Declares role and permission data access: adding and removing permissions, saving and deleting
 * roles, and List and FindAndList overloads whose argument types decide whether users, roles or
 * permissions come back.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Intranet.Model.Domain.Dao;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.ZoneGeografiche;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;

namespace Intranet.Model.Domain.Dao
{
    public interface IRolesDao
    {

        int AddPermission(Permission p);
        int RemovePermission(Permission p);        

        int Save(Role role);
        int Delete(Role role);

        List<Role> List(Role role);
        /// <summary>
        /// The List, ListByPermission, ListWithResource and ListWithAllNoRoles overloads keyed by a
        /// Permission each take an active flag, but FindAndList(Permission) does not.
        /// </summary>
        List<Role> ListByPermission(Permission p, bool active);

        List<User> FindAndList(Role role, User user);

        List<User> FindAndList(Permission p);
        List<Permission> FindAndList(User user, Resource resource);

        List<Permission> FindAndList(User user);


        List<Permission> List(Permission p, bool active);

        List<Permission> ListWithResource(Permission p, bool active);
        List<Permission> ListWithAllNoRoles(Permission p, bool active);

        List<Permission> List(Role role, Module mod);

        List<RolesModule> List(Role role, Module mod, Resource res);

        /// <summary>
        /// IsInRole and IsRole return an int rather than a bool.
        /// </summary>
        int IsInRole(Permission p);

        int IsRole(Role role);

        
    }
}
