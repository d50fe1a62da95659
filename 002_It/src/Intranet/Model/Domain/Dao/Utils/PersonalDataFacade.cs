/*
 * Saves one Anagrafica in its own transaction, through a stored-procedure DAO that shares the
 * connection reaper created for each call.
 */
using System;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Dao.StoredProcedure;

namespace Intranet.Model.Domain.Dao.Utils
{
    public class PersonalDataFacade
    {
        public static void Save(Anagrafica anagrafica)
        {
            It.Garvanex.Db.Model.Domain.Dao.IConnectionReaper connectionReaper =
                new It.Garvanex.Db.Model.Domain.Dao.DataLink.
                    SimpleConnectionReaperSp();

            // The DAO gets the same reaper, so its Save runs on the connection and transaction
            // that are opened below.
            IPersonalDataDao dao = new PersonalDataDaoSp(
                connectionReaper
            );

            try
            {
                connectionReaper.Open();
                connectionReaper.BeginTransaction();
                dao.Save(anagrafica);
                connectionReaper.CommitTransaction();
            }
            catch (Exception)
            {
                // Rolls back and then rethrows, so the caller still sees the exception.
                connectionReaper.RollBackTransaction();
                throw;
            }
            finally
            {
                connectionReaper.Close();
            }
        }
    }
}
