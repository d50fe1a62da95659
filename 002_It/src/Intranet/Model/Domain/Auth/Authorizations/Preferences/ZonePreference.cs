/*
 * A Preference that adds, per module, the chosen geographic zones, mirroring CategoryPreference
 * with ModuleZones entries instead of ModuleCategories.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Auth.Authorizations.Qualifications;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.ZoneGeografiche;

namespace Intranet.Model.Domain.Auth.Authorizations.Preferences
{
     [Serializable]
    public class ZonePreference : Preference
    {
        private List<ModuleZones> zm;
        public List<ModuleZones> ZonesInModule
        {
            get { return zm; }
            set { zm = value; }
        }
    }
}
