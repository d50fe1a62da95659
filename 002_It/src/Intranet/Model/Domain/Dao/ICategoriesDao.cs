/*
 * Declares data access for categories: id-and-name lists, lists filtered by a name or a group id,
 * and Categoria lists scoped to a resource and module, optionally for one user.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Contesti;
using Intranet.Model.Domain.Dao;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.View.Commons;
using Intranet.Model.Domain.Categorie;

namespace Intranet.Model.Domain.Dao
{
    public interface ICategoriesDao
    {
        List<IdDeno> List();
        List<IdDeno> List(string denominazione);
        /// <summary>
        /// The ListWithChilds pair takes the same arguments as the List(resource, module) pair
        /// below, and each user overload adds a User to that scope.
        /// </summary>
        List<Categoria> ListWithChilds(Resource resource, Module module);
        List<Categoria> ListWithChilds(User user, Resource resource, Module module);
        /// <summary>
        /// This overload is chosen only when a decimal is passed; a string argument selects
        /// List(string denominazione).
        /// </summary>
        List<Categoria> List(decimal idGruppo);
        List<Categoria> List(Resource resource, Module module);
        List<Categoria> List(User user, Resource resource, Module module);
    }
}
