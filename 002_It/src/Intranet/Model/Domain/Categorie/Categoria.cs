/*
 * Extends the id, name and description of IdDenoDesc with a hierarchy code and a parent id.
 * CategoriesDaoSp fills both of these from the hierarchy-code and parent-id columns of each row.
 */
using Intranet.Model.View.Commons;
using System;


namespace Intranet.Model.Domain.Categorie {
    [Serializable]
    public class Categoria : IdDenoDesc {
        #region PROPERTIES
        private string _CodiceGerarchia;
        private decimal _IdPadre;
        public string CodiceGerarchia {
            get {
                return this._CodiceGerarchia;
            }
            set {
                this._CodiceGerarchia = value;
            }
        }
        public decimal IdPadre {
            get {
                return this._IdPadre;
            }
            set {
                this._IdPadre = value;
            }
        }
        #endregion
    }
}
