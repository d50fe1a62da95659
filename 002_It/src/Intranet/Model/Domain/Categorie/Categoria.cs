using Intranet.Model.View.Commons;
using System;


namespace Intranet.Model.Domain.Categorie {
    /// <summary>
    /// Serializable through IdDenoDesc; IdPadre is decimal, so a missing parent reads as whatever
    /// the reader helper returns for null.
    /// </summary>
    [Serializable]
    public class Categoria : IdDenoDesc {
        #region PROPERTIES
        private string jf;
        private decimal jg;
        public string CodiceGerarchia {
            get {
                return this.jf;
            }
            set {
                this.jf = value;
            }
        }
        public decimal IdPadre {
            get {
                return this.jg;
            }
            set {
                this.jg = value;
            }
        }
        #endregion
    }
}
