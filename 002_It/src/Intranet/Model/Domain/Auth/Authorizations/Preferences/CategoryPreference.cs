/*
 * A Preference that adds, per module, the chosen categories; the inherited Resource and the
 * CategoriesInModule list are both null until set.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Auth.Authorizations.Qualifications;
using Intranet.Model.Domain.Categorie;

namespace Intranet.Model.Domain.Auth.Authorizations.Preferences
{
    [Serializable]
    public class CategoryPreference : Preference
    {
        private List<ModuleCategories> cm;
        public List<ModuleCategories> CategoriesInModule
        {
            get { return cm; }
            set { cm = value; }
        }
    }
}
