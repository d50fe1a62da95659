/*
 * The base pair of a decimal id and a name, the minimal shape that CategoriesDaoSp.List returns.
 * IdDenoDesc and, through it, Categoria extend it.
 */
using System;

namespace Intranet.Model.View.Commons {
    [Serializable]
    public class IdDeno {
        #region PROPERTIES
        private decimal _Id;
        private string _Denominazione;
        public decimal Id {
            get {
                return _Id;
            }
            set {
                this._Id = value;
            }
        }
        public string Denominazione {
            get {
                return _Denominazione;
            }
            set {
                this._Denominazione = value;
            }
        }
        #endregion
    }
}
