namespace It.Garvanex.Db.Model.Domain.Dao
{
    /*
     *  Questa interfaccia serve a ciascuna concrete factory per definire un metodo opaco
     *  per la gestione dello stato delle connessioni al database.
     *  Ciascuna delle classi concrete invece viene definita una specifica connessione con specifici stati (transazioni
     *  o connessioni aperte chiuse) e viene quindi definita anche con una sua definizione di tentativi di riconnessione
     *  o altro tipo di ottimizzazione
     * 
     */
    public interface IConnectionReaper
    {
        /// <summary>
        /// A typical sequence is Open, BeginTransaction, then CommitTransaction or
        /// RollBackTransaction, and finally Close. Implementations own the connection state between
        /// these calls.
        /// </summary>
        void Open();
        void BeginTransaction();
        void CommitTransaction();
        void RollBackTransaction();
        void Close();
    }
}
