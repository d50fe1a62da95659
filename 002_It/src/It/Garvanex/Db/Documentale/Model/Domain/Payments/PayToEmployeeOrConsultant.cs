/*
 * Serializable record that extends Pay with nullable fields, so a missing id, ComponenteVariabile
 * or date is null rather than a default value such as 0.
 */
using System;
using It.Garvanex.Db.Documentale.Model.Domain.Payments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    [Serializable]
    public class PayToEmployeeOrConsultant: Pay
    {
        private decimal? _IdPayToEmployeeOrConsultant;
        private decimal? _ComponenteVariabile;
        private string _CausaIncarico;
        /// <summary>
        /// Inizio and Fine are both nullable and unchecked, so either can be null and nothing
        /// ensures that Fine comes after Inizio.
        /// </summary>
        private DateTime? _Inizio;
        private DateTime? _Fine;

        public decimal? IdPayToEmployeeOrConsultant
        {
            get { return _IdPayToEmployeeOrConsultant; }
            set { _IdPayToEmployeeOrConsultant = value; }
        }

        public decimal? ComponenteVariabile
        {
            get { return _ComponenteVariabile; }
            set { _ComponenteVariabile = value; }
        }

        public string CausaIncarico
        {
            get { return _CausaIncarico; }
            set { _CausaIncarico = value; }
        }

        public DateTime? Inizio
        {
            get { return _Inizio; }
            set { _Inizio = value; }
        }

        public DateTime? Fine
        {
            get { return _Fine; }
            set { _Fine = value; }
        }
    }
}
