/*
 * Exposes a settable connection of type T and transaction of type X.
 */
namespace It.Garvanex.Db.Model.Domain.Dao
{
    public interface IConnectionManager<T,X>
    {
        void setConnection(T db);
        T getConnection();
        void setTransaction(X db);
        X getTransaction();
    }
}
