/*
 * Declares data access for temporary users: SaveOrUpdate returns a decimal, Delete returns an int,
 * Get returns a single user and List returns the matching users.
 */
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface IUsersTemporaryDao
    {
        decimal SaveOrUpdate(UserTemporary user);

        int Delete(UserTemporary user);

        UserTemporary Get(UserTemporary user);

        List<UserTemporary> List(UserTemporary user);
    }
}
