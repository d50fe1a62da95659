using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences
{
    /// <summary>
    /// Pairs a measure model with an attachment group type. Unlike the other domain classes here,
    /// it is not marked Serializable.
    /// </summary>
    public class MeasureModelGroupType
    {
        /// <summary>
        /// Identificativo del Tipo di Gruppo dell'Allegato del Provvedimento.
        /// </summary>
        public virtual decimal? Id { get; set; }

        /// <summary>
        /// Modello del Provvedimento.
        /// </summary>
        public virtual MeasureModels Model { get; set; }

        /// <summary>
        /// Descrizione del Tipo di Gruppo dell'Allegato del Provvedimento.
        /// </summary>
        public virtual AttachmentType GroupType { get; set; }

    }
}
