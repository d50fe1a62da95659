/*
 * An attachment of a payment: it points back to its Pay and holds a type, a status, a description
 * and a list of files; Files is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    [Serializable]
    public class PayAttachment
    {
        public decimal? Id { get; set; }
        public Pay Payment { get; set; }
        public PayAttachmentType Tipo { get; set; }
        public PayAttachmentStatus Stato { get; set; }
        public string Descrizione { get; set; }
        public List<PayAttachmentFile> Files { get; set; }
    }
}
