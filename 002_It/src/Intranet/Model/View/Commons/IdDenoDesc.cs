using System;

namespace Intranet.Model.View.Commons {
    /// <summary>
    /// Adds a description to IdDeno; Categoria builds on it, so its fields stay serializable.
    /// </summary>
    [Serializable]
    public class IdDenoDesc : IdDeno {
        #region PROPERTIES
        private string je;
        public string Descrizione {
            get {
                return je;
            }
            set {
                this.je = value;
            }
        }
        #endregion
    }
}
