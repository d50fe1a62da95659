/*
 * Checkable item that adds CodiceGerarchia as a string and IdPadre as a decimal to IdDnmDscChk.
 */
using Intranet.Model.View.Commons;

namespace Intranet.Model.View.PressAndCo
{
    public class DocCategoria: IdDnmDscChk
    {
        private string _CodiceGerarchia;
        private decimal _IdPadre;

        public string CodiceGerarchia
        {
            get { return _CodiceGerarchia; }
            set { _CodiceGerarchia = value; }
        }

        /// <summary>
        /// Decimal is not nullable, so an unset IdPadre reads as 0.
        /// </summary>
        public decimal IdPadre
        {
            get { return _IdPadre; }
            set { _IdPadre = value; }
        }
    }
}
