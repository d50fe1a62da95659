/*
 * Requirement definitions, their per-resource settings, and history variants of both. Requirement
 * holds codes, names, notes and default content for one requirement. ResourceRequirement ties a
 * Resource to a Requirement, with a backend mode and a frontend mode stored as plain strings. Each
 * history class inherits every field of its base and adds a DateTime, so one history row carries a
 * full copy of the settings.
 */
using System;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent
{
    public class Requirement
    {
        public decimal? Id { get; set; }
        public String Codice { get; set; }
        public bool? Disabilitato { get; set; }
        public String DenominazionePubblica { get; set; }
        public String DenominazioneInterna { get; set; }
        public String DenominazioneGARVANEX { get; set; }
        public String DenominazioneCIVIT { get; set; }
        public String DenominazioneAllegato10 { get; set; }
        public String NoteConfigurazione { get; set; }
        public String NoteContenuti { get; set; }
        public String Guida { get; set; }
        public String DescrizioneCIVIT { get; set; }
        public String RiferimentiNormativi { get; set; }
        public String RiferimentiNormativiHTML { get; set; }
        public String Aggiornamento { get; set; }
        public String AmbitoCIVIT { get; set; }
        public String AmbitoGARVANEX { get; set; }
        public String ContenutoDefault { get; set; }
    }
    
    public class RequirementHistory : Requirement
    {
        public DateTime Inserimento { get; set; }
    }

    public class ResourceRequirement
    {
        public decimal? Id { get; set; }
        public Resource Resource { get; set; }
        public Requirement Requirement { get; set; }
        public String BackendMode { get; set; }
        public String FrontendMode { get; set; }
    }

    /// <summary>
    /// Adds a free-text Note on top of the inherited settings and timestamp.
    /// </summary>
    public class ResourceRequirementHistory : ResourceRequirement
    {
        public String Note { get; set; }
        public DateTime Inserimento { get; set; }
    }
}
