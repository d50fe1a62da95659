namespace Intranet.Model.Domain.Categorie {
    /// <summary>
    /// Unlike IdDeno it is not marked Serializable, even though it has the same Id and
    /// Denominazione shape.
    /// </summary>
    public class GruppoCategorie {
        #region PROPERTIES
        private decimal jh;
        public decimal Id {
            get {
                return this.jh;
            }
            set {
                this.jh = value;
            }
        }
        private string ji;
        public string Denominazione {
            get {
                return this.ji;
            }
            set {
                this.ji = value;
            }
        }
        private string jj;
        public string Descrizione {
            get {
                return this.jj;
            }
            set {
                this.jj = value;
            }
        }
        #endregion
    }
}
