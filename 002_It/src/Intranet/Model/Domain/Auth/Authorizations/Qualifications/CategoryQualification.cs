/*
 * Wraps a list of module-to-categories pairs; unlike CategoryPreference it has no Resource, and
 * the list is null until assigned.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Categorie;

namespace Intranet.Model.Domain.Auth.Authorizations.Qualifications
{
    [Serializable]
    public class CategoryQualification
    {
        private List<ModuleCategories> cm;
        public List<ModuleCategories> CategoriesInModule
        {
            get { return cm; }
            set { cm = value; }
        }
    }
}
