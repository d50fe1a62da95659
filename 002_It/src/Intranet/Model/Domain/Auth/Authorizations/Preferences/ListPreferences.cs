/*
 * A named serializable list of Preference items, able to hold CategoryPreference and
 * ZonePreference entries together.
 */
using System;
using System.Collections.Generic;

namespace Intranet.Model.Domain.Auth.Authorizations.Preferences
{
    [Serializable]
    public class ListPreferences : List<Preference>
    {
    }
}
