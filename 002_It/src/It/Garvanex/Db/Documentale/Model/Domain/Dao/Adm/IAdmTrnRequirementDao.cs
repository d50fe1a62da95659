/*
 * Declares data access for requirements and resource requirements and for their history. It offers
 * lookups by code, searches driven by a pivot object, saves, a disable and enable switch, and
 * string lists for ambits and for the unused codes of a Resource.
 */
using Intranet.Model.Domain.Auth;
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm 
{
    public interface IAdmTrnRequirementDao
    {        
        /// <summary>
        /// Deletes using the pivot's code and returns an int rather than the entity.
        /// </summary>
        int DeleteByCode(Administrative.Transparent.Requirement pivot);
        
        List<Requirement> Find(Administrative.Transparent.Requirement pivot);
        List<ResourceRequirement> Find(Administrative.Transparent.ResourceRequirement pivot);
        
        /// <summary>
        /// History searches have their own overloads, one per history type, kept apart from Find.
        /// </summary>
        List<RequirementHistory> FindInHistory(Administrative.Transparent.RequirementHistory pivot);
        List<ResourceRequirementHistory> FindInHistory(Administrative.Transparent.ResourceRequirementHistory pivot);

        
        Requirement GetByCode(Administrative.Transparent.Requirement pivot);
        ResourceRequirement GetByCode(Administrative.Transparent.ResourceRequirement pivot);

        
        Requirement Save(Administrative.Transparent.Requirement pr);
        /// <summary>
        /// Sets the disabled flag to pr.Disabilitato and returns pr as passed.
        /// </summary>
        Requirement DisableEnable(Administrative.Transparent.Requirement pr);
        
        /// <summary>
        /// The only Save overloads here are for Requirement and ResourceRequirementHistory, so a
        /// ResourceRequirement has no Save of its own.
        /// </summary>
        ResourceRequirementHistory Save(Administrative.Transparent.ResourceRequirementHistory pr);

        List<string> ListAmbitoGARVANEX();

        /// <summary>
        /// Returns the unused codes as plain strings for the given Resource.
        /// </summary>
        List<string> ListCodiceNotUsed(Resource res);
    }
}
