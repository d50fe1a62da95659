using System;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Contesti;
using Intranet.Model.Domain.Objects;

namespace Intranet.Model.View.ZoneGeografiche
{
    /// <summary>
    /// Contesto geografico
    /// </summary>
    [Serializable()]
    public class ZonaGeograficaDataEntry : ZonaGeografica
    {
        /// <summary>
        /// Backing field for IsInsert. As a bool it starts false, so a new instance counts as
        /// marked for update or delete until IsInsert is set to true.
        /// </summary>
        private bool _IsInsert;

        /// <summary>
        /// Valorizzato ad vero se l'oggetto e' stato marcato per inserimento,
        /// valorizzato a falso se l'oggetto e' stato marcato per una modifica
        /// o per una cancellazione.
        /// </summary>
        /// <returns>Valore booleano incapsulato da questa proprieta'</returns>
        /// <value>Valore booleano da assegnare a questa proprieta'</value>
        public bool IsInsert
        {
            get
            {
                return this._IsInsert;
            }
            set
            {
                this._IsInsert = value;
            }
        }
    }
}
