using System;
using It.Garvanex.Db.Model.View.Elements;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    /// <summary>
    /// Measure type bound to an owner. There is no constructor, so Owner starts null.
    /// </summary>
    [Serializable]
    public class MeasureType : IElement
    {
        #region Properties

        /// <summary>
        /// Identificativo della Tipologia del Provvedimento.
        /// </summary>
        public virtual decimal? Id { get; set; }
        
        /// <summary>
        /// Responsabilità della Tipologia del Provvedimento.
        /// </summary>
        public virtual MeasureOwner Owner { get; set; }
        
        /// <summary>
        /// Nome della Tipologia del Provvedimento.
        /// </summary>
        public virtual string Name { get; set; }
        
        /// <summary>
        /// Note della Tipologia del Provvedimento.
        /// </summary>
        public virtual string Notes { get; set; }
        
        /// <summary>
        /// Data di Inizio di Validità della Tipologia del Provvedimento.
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }
        
        /// <summary>
        /// Data di Fine di Validità della Tipologia del Provvedimento.
        /// </summary>
        public virtual DateTime? ValidTo { get; set; }

        /// <summary>
        /// Reads and writes through Owner. Owner must be assigned first, or both get and set throw
        /// NullReferenceException.
        /// </summary>
        public virtual decimal? IdOwner
        {
            get { return Owner.Id; }
            set { Owner.Id = value; }
        }

        /// <summary>
        /// Always reads as ElementStatus.NotSet; set is ignored.
        /// </summary>
        public virtual ElementStatus Status
        {
            get { return ElementStatus.NotSet; }
            set { }
        }

        #endregion
    }
}
