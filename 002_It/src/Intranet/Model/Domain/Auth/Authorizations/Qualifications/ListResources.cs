/*
 * A named serializable list of Resource items; lookups such as Contains use Resource.Equals and so
 * match on Id alone.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.Domain.Auth;

namespace Intranet.Model.Domain.Auth.Authorizations.Qualifications
{
    [Serializable]
    public class ListResources : List<Resource>
    {
    }
}
