/*
 * Pairs one Module with the list of Categoria entries that apply to it; both properties are plain
 * settable references and stay null until assigned.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Categorie;

namespace Intranet.Model.Domain.Auth.Authorizations
{
    [Serializable]
    public class ModuleCategories
    {
        private Module module;
        private List<Categoria> categories;

        public Module Module
        {
            get { return module; }
            set { module = value; }
        }

        public List<Categoria> Categories
        {
            get { return categories; }
            set { categories = value; }
        }
    }
}
