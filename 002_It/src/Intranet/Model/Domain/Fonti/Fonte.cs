/*
 * Data holder for a source: a decimal id, Denominazione, Descrizione and a web site URL string,
 * all plain get/set properties with no checks.
 */
namespace Intranet.Model.Domain.Fonti
{
    public class Fonte
    {
        private decimal _Id;
        private string _Denominazione;
        private string _Descrizione;
        /// <summary>
        /// Kept as a plain string; nothing here parses the URL or checks its format.
        /// </summary>
        private string _WebSiteUrl;

        public decimal Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public string Denominazione
        {
            get { return _Denominazione; }
            set { _Denominazione = value; }
        }

        public string Descrizione
        {
            get { return _Descrizione; }
            set { _Descrizione = value; }
        }

        public string WebSiteUrl
        {
            get { return _WebSiteUrl; }
            set { _WebSiteUrl = value; }
        }
    }
}
