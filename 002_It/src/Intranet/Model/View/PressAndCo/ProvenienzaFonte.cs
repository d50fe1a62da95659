/*
 * Provenienza plus a Fonte string, held beside the inherited numeric IdFonte.
 */
using Intranet.Model.Domain.Fonti;

namespace Intranet.Model.View.PressAndCo
{
    public class ProvenienzaFonte : Provenienza
    {
        private string _Fonte;

        public string Fonte
        {
            get { return _Fonte; }
            set { _Fonte = value; }
        }
    }
}
