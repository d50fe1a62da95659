using System;
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    /// <summary>
    /// Provvedimento.
    /// </summary>
    [Serializable]
    public class Measure
    {
        /// <summary>
        /// Identificativo del Provvedimento.
        /// </summary>
        public virtual decimal? Id { get; set; }
        /// <summary>
        /// Autore del Provvedimento.
        /// </summary>
        public virtual User Author { get; set; }
        /// <summary>
        /// Risorsa del Provvedimento.
        /// </summary>
        public virtual Resource Resource { get; set; }
        /// <summary>
        /// Responsabile del Provvedimento.
        /// </summary>
        public virtual MeasureOwner Owner { get; set; }
        /// <summary>
        /// Tipologia del Provvedimento.
        /// </summary>
        public virtual MeasureType Type { get; set; }
        /// <summary>
        /// Modello del Provvedimento.
        /// </summary>
        public virtual MeasureModels Model { get; set; }
        /// <summary>
        /// Area del Provvedimento.
        /// </summary>
        public virtual MeasureArea Area { get; set; }
        /// <summary>
        /// Stato del Provvedimento.
        /// </summary>
        public virtual MeasureStatus Status { get; set; }
        /// <summary>
        /// Riferimento NORMATIVO del Provvedimento.
        /// </summary>
        public virtual string Reference { get; set; }
        /// <summary>
        /// Oggetto del Provvedimento.
        /// </summary>
        public virtual string Object { get; set; }
        /// <summary>
        /// Responsabile del Provvedimento.
        /// Estremi di contatto del responsabile.
        /// </summary>
        public virtual string Responsible { get; set; }
        /// <summary>
        /// Note del Provvedimento.
        /// </summary>
        public virtual string Notes { get; set; }
        /// <summary>
        /// Note di cancellazione del Provvedimento.
        /// </summary>
        public virtual string NotesCancellation { get; set; }
        /// <summary>
        /// Protocollo in uscita del Provvedimento.
        /// </summary>
        public virtual decimal? Outgoings { get; set; }
        /// <summary>
        /// Gruppi degli Allegati del Provvedimento.
        /// </summary>
        public virtual List<Group> AttachmentGroups { get; set; }
        /// <summary>
        /// Data di Creazione del Provvedimento.
        /// </summary>
        public virtual DateTime? Created { get; set; }
        /// <summary>
        /// Ultima data di Aggiornamento del Provvedimento.
        /// </summary>
        public virtual DateTime? Modified { get; set; }
        /// <summary>
        /// Data di Emissione del Provvedimento.
        /// </summary>
        public virtual DateTime? Emission { get; set; }

        /// <summary>
        /// Costruttore del Model del Provvedimento.
        /// </summary>
        public Measure()
        {
            Id = null;
            // Author, Resource, Owner and Type start as empty objects so nested Ids can be read or
            // set without null checks. Model, Area and Status keep their enum zero values; strings
            // and dates stay null.
            Author = new User();
            Resource = new Resource();
            Owner = new MeasureOwner();
            // MeasureType has no constructor of its own, so Type.Owner is null here. Type.IdOwner
            // needs an owner assigned first, and this Owner is a separate object from the
            // Measure's Owner.
            Type = new MeasureType();
            // An empty list rather than null lets callers add groups directly.
            AttachmentGroups = new List<Group>();
        }
    }
}
