/*
 * Links one Module to one Role, with no id of its own.
 */
using System;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Auth
{
    [Serializable]
    public class RolesModule
    {
        public Module Module { get; set; }
        public Role Role { get; set; }
    }
}
