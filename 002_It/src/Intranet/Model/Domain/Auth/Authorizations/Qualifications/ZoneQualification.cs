/*
 * Wraps a list of module-to-zones pairs with no owning Resource, paralleling CategoryQualification
 * for geographic zones.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.ZoneGeografiche;

namespace Intranet.Model.Domain.Auth.Authorizations.Qualifications
{
    [Serializable]
    public class ZoneQualification
    {
        private List<ModuleZones> zm;
        public List<ModuleZones> ZonesInModule
        {
            get { return zm; }
            set { zm = value; }
        }
    }
}
