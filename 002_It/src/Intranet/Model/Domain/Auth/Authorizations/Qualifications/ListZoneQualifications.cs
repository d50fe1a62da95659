/*
 * A named serializable list of ModuleZones, used as the type of Resource.ZoneQualifications.
 */
using System;
using System.Collections.Generic;

namespace Intranet.Model.Domain.Auth.Authorizations.Qualifications
{
    [Serializable]
    public class ListZoneQualifications : List<ModuleZones>
    {
    }
}
