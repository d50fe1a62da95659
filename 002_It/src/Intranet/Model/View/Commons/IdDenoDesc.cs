/*
 * Adds a free-text description to IdDeno's id and name; Categoria builds on it.
 */
using System;

namespace Intranet.Model.View.Commons {
    [Serializable]
    public class IdDenoDesc : IdDeno {
        #region PROPERTIES
        private string _Descrizione;
        public string Descrizione {
            get {
                return _Descrizione;
            }
            set {
                this._Descrizione = value;
            }
        }
        #endregion
    }
}
