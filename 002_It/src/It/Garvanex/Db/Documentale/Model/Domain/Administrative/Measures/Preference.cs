using System;
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    /// <summary>
    /// Preferenza di Allegati di Provvedimenti.
    /// </summary>
    [Serializable]
    public class Preference
    {
        /// <summary>
        /// Identificativo della Preferenza.
        /// </summary>
        public virtual decimal? Id { get; set; }
        /// <summary>
        /// Risorsa dell'Allegato.
        /// </summary>
        public virtual Resource Resource { get; set; }
        /// <summary>
        /// Modello del Provvedimento dell'Allegato.
        /// </summary>
        public virtual MeasureModels Model { get; set; }
        /// <summary>
        /// Data di Inizio della Finestra di Pubblicazione dell'Allegato.
        /// </summary>
        public virtual DateTime? WindowPublicationFrom { get; set; }
        /// <summary>
        /// Data di Fine della Finestra di Pubblicazione dell'Allegato.
        /// </summary>
        public virtual DateTime? WindowPublicationTo { get; set; }
        /// <summary>
        /// Stato del Gruppo dell'Allegato.
        /// </summary>
        public virtual List<GroupPreference> GroupPreferences { get; set; }
    }
}
