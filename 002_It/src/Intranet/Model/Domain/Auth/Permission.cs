/*
 * Groups a User, a Role, a Resource and a Module into one permission record. Each is a plain
 * settable reference with no checks, so any of them may be null.
 */
using System;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;

namespace Intranet.Model.Domain.Auth
{
    [Serializable]
    public class Permission
    {
        private User user;
        private Role role;
        private Resource resource;
        private Module module;
        public User User
        {
            get { return user; }
            set { user = value; }
        }

        public Role Role
        {
            get { return role; }
            set { role = value; }
        }

        public Resource Resource
        {
            get { return resource; }
            set { resource = value; }
        }

        public Module Module
        {
            get { return module; }
            set { module = value; }
        }

    }
}
