/*
 * Plain data classes for a document and the rows linked to it. Documento holds object references
 * to its type, state, Resource and Provenienza, plus lists of DocumentoContesto and
 * DocumentoObject. DocumentoAutore, DocumentoCategoria and DocumentoZona are two-field link rows
 * keyed by the document's decimal id. Every member is a field-backed get/set property with no
 * validation, so the ids in a Documento and its child rows match only if whoever fills them keeps
 * them in step.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Fonti;

namespace Intranet.Model.Domain.Documenti
{
    /// <summary>
    /// This class never creates Contesti or Oggetti, so both are null until assigned, and iterating
    /// one before then throws NullReferenceException.
    /// </summary>
    public class Documento
    {
        private decimal _Id;
        /// <summary>
        /// These dates are non-nullable, so an unset value reads as DateTime.MinValue, and nothing
        /// here updates DataModifica when the document changes.
        /// </summary>
        private DateTime _DataCreazione;
        private DateTime _DataModifica;
        /// <summary>
        /// Despite the Id prefix, _IdTipologia, _IdStato and _IdResource hold whole objects rather
        /// than numeric keys, and each is null until set.
        /// </summary>
        private DocumentoTipologia _IdTipologia;
        private DocumentoStato _IdStato;
        private Resource _IdResource;
        /// <summary>
        /// Provenienza carries its own IdDocumento, and nothing here keeps it equal to Id.
        /// </summary>
        private Provenienza _Provenienza;
        private List<DocumentoContesto> _Contesti;
        private List<DocumentoObject> _Oggetti;

        public decimal Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public DateTime DataCreazione
        {
            get { return _DataCreazione; }
            set { _DataCreazione = value; }
        }

        public DateTime DataModifica
        {
            get { return _DataModifica; }
            set { _DataModifica = value; }
        }

        public DocumentoTipologia IdTipologia
        {
            get { return _IdTipologia; }
            set { _IdTipologia = value; }
        }

        public DocumentoStato IdStato
        {
            get { return _IdStato; }
            set { _IdStato = value; }
        }

        public Resource IdResource
        {
            get { return _IdResource; }
            set { _IdResource = value; }
        }

        public Provenienza Provenienza
        {
            get { return _Provenienza; }
            set { _Provenienza = value; }
        }

        public List<DocumentoContesto> Contesti
        {
            get { return _Contesti; }
            set { _Contesti = value; }
        }

        public List<DocumentoObject> Oggetti
        {
            get { return _Oggetti; }
            set { _Oggetti = value; }
        }
    }

    /// <summary>
    /// Link row holding the document id and a CfAutore string, with no reference back to a
    /// Documento object.
    /// </summary>
    public class DocumentoAutore
    {
        private decimal _IdDocumento;
        private string _CfAutore;

        public decimal IdDocumento
        {
            get { return _IdDocumento; }
            set { _IdDocumento = value; }
        }

        public string CfAutore
        {
            get { return _CfAutore; }
            set { _CfAutore = value; }
        }
    }

    /// <summary>
    /// Holds only two decimal keys, and nothing at this level prevents duplicate pairs.
    /// </summary>
    public class DocumentoCategoria
    {
        private decimal _IdDocumento;
        private decimal _IdCategoria;
        public decimal IdDocumento
        {
            get { return _IdDocumento; }
            set { _IdDocumento = value; }
        }

        public decimal IdCategoria
        {
            get { return _IdCategoria; }
            set { _IdCategoria = value; }
        }
    }

    /// <summary>
    /// Per-context row for a document. Nothing checks the DataPubblicazioneInizio to
    /// DataPubblicazioneFine window, so Fine may come before Inizio, and unset dates read as
    /// DateTime.MinValue.
    /// </summary>
    public class DocumentoContesto
    {
        private decimal _IdDocumento;
        private decimal _IdContesto;
        private DateTime _DataPubblicazioneInizio;
        private DateTime _DataPubblicazioneFine;
        /// <summary>
        /// Importanza is free text with no set of allowed values, and Pubblicato is a separate flag
        /// that is not derived from the dates.
        /// </summary>
        private string _Importanza;
        private bool _Pubblicato;

        public decimal IdDocumento
        {
            get { return _IdDocumento; }
            set { _IdDocumento = value; }
        }

        public decimal IdContesto
        {
            get { return _IdContesto; }
            set { _IdContesto = value; }
        }

        public DateTime DataPubblicazioneInizio
        {
            get { return _DataPubblicazioneInizio; }
            set { _DataPubblicazioneInizio = value; }
        }

        public DateTime DataPubblicazioneFine
        {
            get { return _DataPubblicazioneFine; }
            set { _DataPubblicazioneFine = value; }
        }

        public string Importanza
        {
            get { return _Importanza; }
            set { _Importanza = value; }
        }

        public bool Pubblicato
        {
            get { return _Pubblicato; }
            set { _Pubblicato = value; }
        }
    }

    /// <summary>
    /// Relates a document to a content Object: IdObject holds the full Object, while IdRelazione
    /// stays a bare decimal.
    /// </summary>
    public class DocumentoObject
    {
        private decimal _IdDocumento;
        private Intranet.Model.Domain.Objects.Object _IdObject;
        private decimal _IdRelazione;
        private string _Importanza;

        public decimal IdDocumento
        {
            get { return _IdDocumento; }
            set { _IdDocumento = value; }
        }

        public Intranet.Model.Domain.Objects.Object IdObject
        {
            get { return _IdObject; }
            set { _IdObject = value; }
        }

        public decimal IdRelazione
        {
            get { return _IdRelazione; }
            set { _IdRelazione = value; }
        }

        public string Importanza
        {
            get { return _Importanza; }
            set { _Importanza = value; }
        }
    }

    /// <summary>
    /// Lookup entry made of a decimal Id and a Denominazione string.
    /// </summary>
    public class DocumentoStato
    {
        private decimal _Id;
        private string _Denominazione;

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
    }

    /// <summary>
    /// Carries only an Id, with no name or description.
    /// </summary>
    public class DocumentoTipologia
    {
        private decimal _Id;

        public decimal Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
    }

    /// <summary>
    /// Pairs a document id with an IdZona, both decimals.
    /// </summary>
    public class DocumentoZona
    {
        private decimal _IdDocumento;
        private decimal _IdZona;

        public decimal IdDocumento
        {
            get { return _IdDocumento; }
            set { _IdDocumento = value; }
        }

        public decimal IdZona
        {
            get { return _IdZona; }
            set { _IdZona = value; }
        }
    }
}
