using System;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.Domain.Dao.DataLink;

namespace It.Tests
{
    /// <summary>
    /// The tests reach the SQL Server stand-in (stubs/SqlServer) with the connection string in
    /// IT_DB, through SimpleConnectionReaperSp as a caller of the library would.
    /// </summary>
    public static class TestDb
    {
        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("IT_DB")
                    ?? "Data Source=127.0.0.1,1433;Initial Catalog=Documentale;User ID=sa;Password=sa;Encrypt=false";
            }
        }

        /// <summary>An open reaper; the caller closes it.</summary>
        public static IConnectionReaper Open()
        {
            IConnectionReaper reaper = new SimpleConnectionReaperSp(ConnectionString);
            reaper.Open();
            return reaper;
        }

        /// <summary>A value of the test's own, so tests do not meet each other's rows.</summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }
    }
}
