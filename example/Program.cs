using System;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Dao;
using Intranet.Model.Domain.Dao.StoredProcedure;
using Intranet.Model.Domain.Dao.Utils;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.Domain.Dao.DataLink;

namespace Example
{
    /// <summary>
    /// Saves the personal data given on the command line (fiscal code, name, surname), reads them
    /// back, changes the photo and reads them again. The connection string is
    /// ConnectionString_Documentale in App.config.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example.exe FISCALCODE NAME SURNAME");
                return 2;
            }
            PersonalDataFacade.Save(new Anagrafica(args[1], args[2], args[0], null, null));

            IConnectionReaper reaper = new SimpleConnectionReaperSp();
            IPersonalDataDao dao = new PersonalDataDaoSp(reaper);
            User user = new User() { FiscalCode = args[0] };
            try
            {
                reaper.Open();
                Anagrafica saved = dao.Get(user);
                Console.WriteLine("saved:   " + saved);

                saved.Foto = args[0].ToLowerInvariant() + ".jpg";
                reaper.BeginTransaction();
                dao.UpdatePhoto(saved);
                reaper.CommitTransaction();
                Console.WriteLine("changed: " + dao.Get(user));
            }
            finally
            {
                reaper.Close();
            }
            return 0;
        }
    }
}
