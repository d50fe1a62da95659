using System;

namespace Intranet.Model.View.Commons {
    /// <summary>
    /// Serializable base for the lookup types; Id and Denominazione carry over to every subclass.
    /// </summary>
    [Serializable]
    public class IdDeno {
        #region PROPERTIES
        private decimal jc;
        private string jd;
        public decimal Id {
            get {
                return jc;
            }
            set {
                this.jc = value;
            }
        }
        public string Denominazione {
            get {
                return jd;
            }
            set {
                this.jd = value;
            }
        }
        #endregion
    }
}
