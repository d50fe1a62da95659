/*
 * Serializable Categoria extended only with an IsInsert boolean, which stays false unless a caller
 * sets it.
 */
using System;
using Intranet.Model.Domain.Categorie;

namespace Intranet.Model.View.Categorie
{
    [Serializable]
    public class CategoriaDataEntry: Domain.Categorie.Categoria
    {
        private bool _IsInsert;
        public bool IsInsert {
            get { return _IsInsert; }
            set { _IsInsert = value; }
        }
    }
}
