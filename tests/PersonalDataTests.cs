/*
 * Integration tests for personal-data storage against the test database: a rolled-back save leaves
 * nothing behind while a committed one persists, save, update and photo update each affect one
 * row, and calling a stored procedure that does not exist throws a SqlException. Each test opens a
 * reaper, uses a unique fiscal code and closes the reaper in a finally block.
 */
using System.Data.SqlClient;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Dao;
using Intranet.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using Xunit;

namespace It.Tests
{
    public class PersonalDataTests
    {
        [Fact]
        public void UnitOfWorkRollsBackOrCommits()
        {
            string cf = TestDb.Unique("UW");
            IConnectionReaper reaper = TestDb.Open();
            IPersonalDataDao dao = new PersonalDataDaoSp(reaper);
            try
            {
                reaper.BeginTransaction();
                dao.Save(new Anagrafica("Anna", "Bianchi", cf, null, null));
                // After the rollback, the lookup by fiscal code must find nothing. This shows the
                // save only happened inside the transaction.
                reaper.RollBackTransaction();
                Assert.Null(dao.Get(new User() { FiscalCode = cf }));

                reaper.BeginTransaction();
                dao.Save(new Anagrafica("Anna", "Bianchi", cf, null, null));
                reaper.CommitTransaction();
                Assert.Equal("Bianchi", dao.Get(new User() { FiscalCode = cf }).Cognome);
            }
            finally
            {
                reaper.Close();
            }
        }

        [Fact]
        public void PersonalDataSaveGetAndUpdatePhoto()
        {
            string cf = TestDb.Unique("PD");
            IConnectionReaper reaper = TestDb.Open();
            IPersonalDataDao dao = new PersonalDataDaoSp(reaper);
            try
            {
                reaper.BeginTransaction();
                // Save and Update are each expected to report one affected row for this unique
                // fiscal code.
                Assert.Equal(1, dao.Save(new Anagrafica("Mario", "Rossi", cf, "a.jpg", 5)));
                // Saving an existing fiscal code updates the record.
                Assert.Equal(1, dao.Update(new Anagrafica("Mario", "Verdi", cf, "a.jpg", null)));
                // The photo update carries only the fiscal code and the new file name. The read
                // below expects the other fields to keep the values from Update.
                Assert.Equal(1, dao.UpdatePhoto(new Anagrafica() { CodiceFiscale = cf, Foto = "b.jpg" }));
                reaper.CommitTransaction();

                Anagrafica read = dao.Get(new User() { FiscalCode = cf });
                Assert.Equal("Mario", read.Nome);
                Assert.Equal("Verdi", read.Cognome);
                Assert.Equal("b.jpg", read.Foto);
                Assert.Null(read.DefaultResourceId);
                // A fiscal code that was never saved is expected to give null, not an empty
                // record.
                Assert.Null(dao.Get(new User() { FiscalCode = TestDb.Unique("NO") }));
            }
            finally
            {
                reaper.Close();
            }
        }

        [Fact]
        public void MissingProcedureThrowsSqlException()
        {
            IConnectionReaper reaper = TestDb.Open();
            try
            {
                // The procedure name does not exist in the database, and the test expects the
                // failure to surface as a SqlException from the data client.
                Assert.Throws<SqlException>(() => new BaseDaoSp(reaper).ListIdDeno("SP_Not_There_LIST"));
            }
            finally
            {
                reaper.Close();
            }
        }
    }
}
