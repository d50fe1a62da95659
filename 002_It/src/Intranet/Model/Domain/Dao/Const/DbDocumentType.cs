/*
 * Maps row ids of the document-type table to named enum values and groups them into lists for
 * queries. Each static getAll method builds a new List<decimal> on every call by casting enum
 * members to decimal, the type the DAOs use for ids. A caller can therefore change the returned
 * list without affecting later calls. Only getAllPressType returns two ids; each of the others
 * returns one.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using It.Garvanex.Helper.Dao.Sql;
using System.Data.SqlTypes;
using Intranet.Model;

namespace Intranet.Model.Domain.Dao.Const
{
    /// <summary>
    /// Questa classe ha l'unico scopo di mappare le costanti relative la tabella "Documenti Tipo" del DB.
    /// </summary>
    public class DbDocumentType
    {
        /// <summary>
        /// Ids of the "Documenti Tipo" rows, 122 to 128; the getAll lists below are built from them.
        /// </summary>
        public enum PressAndCoModules {
            RassegnaStampaTecnicaPAL = 122,
            RassegnaStampaLocale = 123,
            Redazionali = 124,
            RiferimentiNormativi = 125,
            Finanziamenti = 126,
            Formazione = 127,
            SegnalazioniNormative = 128
        };
        #region costruttore
        /// <summary>
        /// Every useful member is static and an instance holds no state, so this constructor exists
        /// only to allow instances.
        /// </summary>
        public DbDocumentType()
        {
        }
        #endregion

        /// <summary>
        /// Returns [122, 123], the PAL technical press type and the local press type together,
        /// which is the union of what getAllPALPressType and getAllLocalPressType return.
        /// </summary>
        public static List<decimal> getAllPressType() {
            // A fresh list is built here rather than a shared static one, so a caller that adds or
            // removes ids cannot change what later callers get.
            List<decimal> types=new List<decimal>();
            types.Add((decimal)PressAndCoModules.RassegnaStampaTecnicaPAL);//e1-Pubblica Amministrazione Locale
            types.Add((decimal)PressAndCoModules.RassegnaStampaLocale);//e2-Locale
            return types;
        }

        public static List<decimal> getAllPALPressType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.RassegnaStampaTecnicaPAL);//e1-Pubblica Amministrazione Locale
            return types;
        }

        public static List<decimal> getAllLocalPressType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.RassegnaStampaLocale);//e2-Locale
            return types;
        }

        /// <summary>
        /// A single type id still comes back as a list, so this method and the ones below have the
        /// same return shape as getAllPressType.
        /// </summary>
        public static List<decimal> getAllNewsType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.Redazionali);
            return types;
        }

        public static List<decimal> getAllNormativeReferencesType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.RiferimentiNormativi);
            return types;
        }

        public static List<decimal> getAllFundingOpportunitiesType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.Finanziamenti);
            return types;
        }

        public static List<decimal> getAllCoursesType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.Formazione);
            return types;
        }

        public static List<decimal> getAllReportingRegulationsType() {
            List<decimal> types = new List<decimal>();
            types.Add((decimal)PressAndCoModules.SegnalazioniNormative);
            return types;
        }

    }
}
