/*
 * Describes an application module. It inherits a nullable Id, Denominazione and Descrizione from
 * IdNullDenoDesc, and adds IdResXMod, a status, and activation and termination dates. Nested int
 * enums give named numeric module codes grouped by area, and a status enum gives the module
 * states.
 */
using System;

namespace Intranet.Model.Domain.Auth
{
    [Serializable]
    public class Module : It.Garvanex.Db.Documentale.Model.View.Commons.IdNullDenoDesc
    {

        public enum Amministrazione : int
        {
            Risorse = 10,
            Utenti = 10,
            PressAndCo = 100
        }

        public enum Servizi : int
        {
            ComuniWeb = 201,
            ScuoleWeb = 202,
            Turismo = 401,
            WebMail = 501,
            IPSOA = 601,
            Telemaco = 602
        }

        /// <summary>
        /// The PressAndCoModules codes run from 101 to 107, just above PressAndCo = 100 in
        /// Amministrazione. They are not declared in numeric order, so rely on the values, not the
        /// positions.
        /// </summary>
        public enum PressAndCoModules: int
        {
            RassegnaStampaTecnicaPAL = 102,
            RassegnaStampaLocale = 101,
            Redazionali = 103,
            RiferimentiNormativi = 107,
            Finanziamenti = 105,
            Formazione = 104,
            SegnalazioniNormative = 106
        }

        /// <summary>
        /// The Documentale codes run from 301 to 306.
        /// </summary>
        public enum Documentale: int
        {
            Circolari = 301,
            Albo = 302,
            Bandi = 303,
            Procedimenti = 304,
            OperazioneTrasparenza = 305,
            AmministrazioneAperta = 306
        }

        private decimal idResXMod;
        public decimal IdResXMod
        {
            get { return idResXMod; }
            set { idResXMod = value; }
        }
        private ModuleStatus status;
        private DateTime dateActivation;
        private DateTime dateTermination;

        /// <summary>
        /// Members start at 1, so an unassigned Status holds 0, which matches no named member.
        /// </summary>
        public enum ModuleStatus : int
        {
            Inactive = 1,
            InactiveAfterFullMode = 2,
            InactiveAfterDemoMode = 3,
            ActiveInFullMode = 4,
            ActiveInDemoMode = 5,
            Invisible = 6

        }

        public ModuleStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// DateActivation and DateTermination are non-nullable, so when never set they hold
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DateActivation
        {
            get { return dateActivation; }
            set { dateActivation = value; }
        }

        public DateTime DateTermination
        {
            get { return dateTermination; }
            set { dateTermination = value; }
        }
    }
}
