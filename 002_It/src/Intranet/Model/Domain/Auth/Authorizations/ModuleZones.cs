/*
 * Pairs one Module with the list of ZonaGeografica zones that apply to it; both references stay
 * null until assigned and are replaced whole by their setters.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.ZoneGeografiche;

namespace Intranet.Model.Domain.Auth.Authorizations
{
    [Serializable]
    public class ModuleZones
    {
        private Module module;
        private List<ZonaGeografica> zones;

        public Module Module
        {
            get { return module; }
            set { module = value; }
        }

        public List<ZonaGeografica> Zones
        {
            get { return zones; }
            set { zones = value; }
        }
    }
}
