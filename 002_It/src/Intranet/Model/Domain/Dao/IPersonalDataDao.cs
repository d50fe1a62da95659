/*
 * Declares reading a user's Anagrafica record and saving, updating, or updating only the photo of
 * one, with each write returning an int.
 */
using System.Data.SqlClient;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Dao;

namespace Intranet.Model.Domain.Dao
{
    public interface IPersonalDataDao
    {
        Anagrafica Get(User user);
        int Save(Anagrafica personalData);
        int Update(Anagrafica personalData);
        int UpdatePhoto(Anagrafica personalData);
    }
}
