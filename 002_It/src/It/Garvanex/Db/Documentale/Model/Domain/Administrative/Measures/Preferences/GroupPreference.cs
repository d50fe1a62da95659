using System;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;
using It.Garvanex.Db.Model.View.Attachments;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences
{
    /// <summary>
    /// Preferenza di Gruppi di Allegati di Provvedimenti
    /// </summary>
    [Serializable]
    public class GroupPreference
    {
        /// <summary>
        /// Identificativo della Preferenza.
        /// </summary>
        public virtual decimal? Id { get; set; }
        /// <summary>
        /// Preferenza del Gruppo.
        /// </summary>
        public virtual Preference Preference { get; set; }
        /// <summary>
        /// Visibilità dell'Allegato.
        /// </summary>
        public virtual AttachmentStatus Visibility { get; set; }
        /// <summary>
        /// Tipo di Allegato del Gruppo.
        /// </summary>
        public virtual AttachmentType Type { get; set; }
    }
}
