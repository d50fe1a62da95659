/*
 * Declares data access for agenda collections: SaveOrUpdate and Delete both return a decimal, and
 * FindAndList searches using an example Collection.
 */
using It.Garvanex.Db.Documentale.Model.Domain.Agenda;
using System.Collections.Generic;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface ICalAndCardCollectionsDao
    {
        decimal SaveOrUpdate(Collection c);
        decimal Delete(Collection c);
        List<Collection> FindAndList(Collection demo);

        Collection Get(Collection c);
    }
}
