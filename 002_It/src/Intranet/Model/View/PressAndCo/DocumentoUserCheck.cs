/*
 * Documento extended with two booleans, ZoneCheck and CategoryCheck, both false until set; nothing
 * in the class computes them from the document's data.
 */
namespace Intranet.Model.View.PressAndCo
{
    public class DocumentoUserCheck: Intranet.Model.Domain.Documenti.Documento
    {
        private bool _ZoneCheck;
        private bool _CategoryCheck;

        public bool ZoneCheck
        {
            get { return _ZoneCheck; }
            set { _ZoneCheck = value; }
        }

        public bool CategoryCheck
        {
            get { return _CategoryCheck; }
            set { _CategoryCheck = value; }
        }
    }
}
