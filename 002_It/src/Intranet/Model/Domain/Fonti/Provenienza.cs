/*
 * Links a document to a source through decimal ids, with Autore text, a page number and two dates;
 * every property is a plain get/set with no checks.
 */
using System;

namespace Intranet.Model.Domain.Fonti
{
    public class Provenienza
    {
        private decimal _IdDocumento;
        private decimal _IdFonte;
        private string _Autore;
        /// <summary>
        /// An int that reads 0 when never set, so 0 cannot be told apart from no page given.
        /// </summary>
        private int _Pagina;
        /// <summary>
        /// Both dates are non-nullable, so unset values read as DateTime.MinValue.
        /// </summary>
        private DateTime _DataEmissione;
        private DateTime _DataTermine;

        public decimal IdDocumento
        {
            get { return _IdDocumento; }
            set { _IdDocumento = value; }
        }

        public decimal IdFonte
        {
            get { return _IdFonte; }
            set { _IdFonte = value; }
        }

        public string Autore
        {
            get { return _Autore; }
            set { _Autore = value; }
        }

        public int Pagina
        {
            get { return _Pagina; }
            set { _Pagina = value; }
        }

        public DateTime DataEmissione
        {
            get { return _DataEmissione; }
            set { _DataEmissione = value; }
        }

        public DateTime DataTermine
        {
            get { return _DataTermine; }
            set { _DataTermine = value; }
        }
    }
}
