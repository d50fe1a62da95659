/*
 * Declares data access for measure preferences. The Compile methods build a GroupPreference, a
 * MeasureModelGroupType or a Preference from a SqlDataReader row, and Load, LoadAll and Save read
 * and write a Preference. Further lookups cover group preferences, group types, owners and measure
 * types. IsPreferencesSet answers with a bool for a Preference, while Setup takes a Preference and
 * returns nothing.
 */
using System.Data.SqlClient;
using Intranet.Model.Domain.Auth;
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface IAdmMsrPreferencesDao
    {
        GroupPreference CompileGroupPreferenceFromReader(SqlDataReader reader, bool bo);

        MeasureModelGroupType CompileMeasureModelGroupTypeFromReader(SqlDataReader reader, bool bo);

        Administrative.Measures.Preference CompilePreferenceFromReader(SqlDataReader reader, bool bo);

        List<GroupPreference> GroupPreferences(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference pr);

        List<MeasureModelGroupType> ListGroupType(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference pr);

        It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference Load(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference pr);

        It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference LoadAll(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference demo);

        It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference Save(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference pr);

        It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences.GroupPreference Save(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences.GroupPreference pr);

        MeasureOwner GetOwner(MeasureOwner ow);
        /// <summary>
        /// Find and ListOwner both take a MeasureOwner and return a list of owners, whereas
        /// GetOwner returns a single owner.
        /// </summary>
        List<MeasureOwner> Find(MeasureOwner ow);
        List<MeasureOwner> ListOwner(MeasureOwner ow);

        /// <summary>
        /// This GetType takes a MeasureType, so it overloads object.GetType() instead of hiding it,
        /// and a call with no arguments still reaches the runtime type lookup.
        /// </summary>
        MeasureType GetType(MeasureType ty);
        List<MeasureType> ListType(MeasureType type);

        bool IsPreferencesSet(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference pr);

        void Setup(It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preference pr);
    }
}
