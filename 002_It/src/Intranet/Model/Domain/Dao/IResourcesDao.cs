/*
 * Declares data access for resources, the modules inside them, and the zone and category
 * qualifications attached to a resource-module pair. Each lookup takes an instance of the type it
 * returns as its key, and every write returns an int.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Auth.Authorizations.Qualifications;

namespace Intranet.Model.Domain.Dao
{
    public interface IResourcesDao
    {
        ListResources List(Resource res);

        ListResources ListByUsername(User usr);
        /// <summary>
        /// With onlyactive set to true, only resources where the module is active are requested;
        /// false requests all of them.
        /// </summary>
        List<Resource> ListByUsernameAndModule(User usr, Module mod, Boolean onlyactive);

        Resource Get(Resource res);
        ResourceExtraData GetExtraData(ResourceExtraData res);

        int Save(Resource res);
        int Update(Resource res);

        List<Module> ListModules(Module mod);
        List<Module> ListModulesInResource(Resource res);
        List<Module> ListAllModulesAndModulesInResource(Resource res);

        /// <summary>
        /// Get(Module, Resource) and Save(Module, Resource) take the resource beside the module,
        /// while GetModule and Update(Module) take only the module.
        /// </summary>
        Module Get(Module module, Resource res);
        Module GetModule(Module mod);
        
        int Save(Module mod, Resource res);
        int Update(Module mod);
              
        /// <summary>
        /// A qualification is keyed by resource, module and zone or category together, and each
        /// Save has a Del that takes the same three arguments.
        /// </summary>
        int SaveZoneQualification(Resource res, Module mod, ZonaGeografica zone);
        int DelZoneQualification(Resource res, Module mod, ZonaGeografica zone);

        int SaveCategoryQualification(Resource res, Module mod, Categoria cat);
        int DelCategoryQualification(Resource res, Module mod, Categoria cat);
    }
}
