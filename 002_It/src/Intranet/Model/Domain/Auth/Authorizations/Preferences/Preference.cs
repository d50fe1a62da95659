/*
 * The base preference type, carrying only the Resource it belongs to; CategoryPreference and
 * ZonePreference extend it with per-module lists.
 */
using System;
using Intranet.Model.Domain.Auth;

namespace Intranet.Model.Domain.Auth.Authorizations.Preferences
{
    [Serializable]
    public class Preference
    {
        private Resource resource;
        public Resource Resource
        {
            get { return resource; }
            set { resource = value; }
        }
    }
}
