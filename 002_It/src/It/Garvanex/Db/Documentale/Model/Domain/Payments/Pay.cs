/*
 * Records a payment: publication number parts, type, amount, beneficiary, procedure details,
 * status, timestamps, notes, a privacy flag and attachments. Only Pubblicazione is computed;
 * everything else is plain storage.
 */
using System;
using System.Collections.Generic;

namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    [Serializable]
    public class Pay
    {
        public decimal? Id { get; set; }
        public int? PubblicazionePrefisso { get; set; }
        public string PubblicazioneSuffisso { get; set; }
        /// <summary>
        /// Joins the two parts with " / ", and a null prefix concatenates as empty text. For
        /// example, prefix 12 and suffix "A" give "12 / A", and both null give " / ".
        /// </summary>
        public string Pubblicazione { get { return PubblicazionePrefisso + " / " + PubblicazioneSuffisso; } }
        public PayType Tipo { get; set; }
        public decimal? IdRisorsa { get; set; }
        /// <summary>
        /// IdAutore and Importo are non-nullable and default to 0, unlike IdRisorsa.
        /// </summary>
        public decimal IdAutore { get; set; }
        public decimal Importo { get; set; }
        public BeneficiaryType BeneficiarioTipo { get; set; }
        public string BeneficiarioPIvaCf { get; set; }
        public string BeneficiarioRagioneNome { get; set; }
        public string NormaTitolo { get; set; }
        public string UfficioProcedimento { get; set; }
        public string ResponsabileProcedimento { get; set; }
        public string ModalitaAssegnazione { get; set; }
        public PayStatus Stato { get; set; }
        public DateTime Inserimento { get; set; }
        public DateTime Modifica { get; set; }
        /// <summary>
        /// Mandato and Impegno are nullable, so null marks their absence, while Inserimento and
        /// Modifica default to DateTime.MinValue.
        /// </summary>
        public DateTime? Mandato { get; set; }
        public DateTime? Impegno { get; set; }
        public string Note { get; set; }
        public string NoteAnnullamento { get; set; }
        public bool Privacy { get; set; }
        public List<PayAttachment> Attachments { get; set; }
    }
}
