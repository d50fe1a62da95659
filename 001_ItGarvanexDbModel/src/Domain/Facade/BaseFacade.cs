/*
 * Abstract facade base taking a reaper and a DAO, neither of which it stores.
 */
using It.Garvanex.Db.Model.Domain.Dao;

namespace It.Garvanex.Db.Model.Domain.Facade
{
    public abstract class BaseFacade<X, Y>
    {
        public BaseFacade(IConnectionReaper db, BaseDao<X, Y> dao)
        {
        }

    }
}
