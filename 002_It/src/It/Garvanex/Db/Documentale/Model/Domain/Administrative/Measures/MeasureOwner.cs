using System;
using System.Collections.Generic;
using It.Garvanex.Db.Model.View.Elements;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    /// <summary>
    /// A responsibility over measures that acts both as an element group and as an element. Its own
    /// Id also serves as IdOwner.
    /// </summary>
    [Serializable]
    public class MeasureOwner : IElementGroup, IElement
    {
        #region Properties

        /// <summary>
        /// Identificativo della Responsabilità del Provvedimento.
        /// </summary>
        public virtual decimal? Id { get; set; }

        /// <summary>
        /// Risorsa della Responsabilità del Provvedimento.
        /// </summary>
        public virtual Resource Resource { get; set; }

        /// <summary>
        /// Nome della Responsabilità del Provvedimento.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Note della Responsabilità del Provvedimento.
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// Modello della Responsabilità del Provvedimento.
        /// </summary>
        public virtual MeasureModels Type { get; set; }

        /// <summary>
        /// Data di Inizio di Validità della Responsabilità del Provvedimento.
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Data di Fine di Validità della Responsabilità del Provvedimento.
        /// </summary>
        public virtual DateTime? ValidTo { get; set; }

        /// <summary>
        /// Lista degli Elementi della Responsabilità del Provvedimento.
        /// </summary>
        public virtual List<IElement> Elements { get; set; }
        
        /// <summary>
        /// Alias of Id: setting IdOwner changes Id, and the reverse.
        /// </summary>
        public virtual decimal? IdOwner
        {
            get { return Id; }
            set { Id = value; }
        }

        /// <summary>
        /// Always reads as ElementStatus.NotSet; assigned values are discarded.
        /// </summary>
        public virtual ElementStatus Status
        {
            get { return ElementStatus.NotSet; }
            set { }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True only when name, notes and both dates are unset and Type is NotSet. Id, Resource and
        /// Elements are not checked, so an owner with only an Id still counts as empty.
        /// </summary>
        public virtual bool isEmpty()
        {
            return string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Notes) && !ValidFrom.HasValue && !ValidTo.HasValue && Type == MeasureModels.NotSet;
        }

        #endregion
    }
}
