/*
 * Plain holder for a context's id, name, website and alias. ContextsDaoSp.getContextByResource
 * fills only Id, so on the objects it returns the other three properties are null.
 */
namespace Intranet.Model.Domain.Contesti
{
    public class Contesto
    {
        #region PROPERTIES
        private decimal _Id;
        private string _Denominazione;
        private string _Website;
        private string _WebsiteAlias;
        public decimal Id{
            get{ return _Id; }
            set{ _Id = value; }
        }
        public string Denominazione
        {
            get { return _Denominazione; }
            set { _Denominazione = value; }
        }
        public string Website
        {
            get { return _Website ; }
            set { _Website = value; }
        }
        public string WebsiteAlias
        {
            get { return _WebsiteAlias ; }
            set { _WebsiteAlias = value; }
        }
        #endregion
    }
}
