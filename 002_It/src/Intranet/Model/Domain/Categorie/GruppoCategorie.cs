/*
 * Carries a category group's id, name and description as plain properties. It repeats the members
 * of IdDenoDesc instead of inheriting them and has no [Serializable], unlike Categoria, so it
 * cannot be passed where an IdDeno is expected.
 */
namespace Intranet.Model.Domain.Categorie {
    public class GruppoCategorie {
        #region PROPERTIES
        private decimal _Id;
        public decimal Id {
            get {
                return this._Id;
            }
            set {
                this._Id = value;
            }
        }
        private string _Denominazione;
        public string Denominazione {
            get {
                return this._Denominazione;
            }
            set {
                this._Denominazione = value;
            }
        }
        private string _Descrizione;
        public string Descrizione {
            get {
                return this._Descrizione;
            }
            set {
                this._Descrizione = value;
            }
        }
        #endregion
    }
}
