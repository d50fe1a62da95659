/*
 * Serializable class that adds only a decimal Tipo to what it inherits from IdDenoDesc.
 */
using System;
using Intranet.Model.View.Commons;

namespace Intranet.Model.Domain.ZoneGeografiche
{
    [Serializable]
    public class ZonaGeografica : IdDenoDesc
    {
        private decimal _Tipo;

        public decimal Tipo
        {
            get { return _Tipo; }
            set { _Tipo = value; }
        }
    }
}
