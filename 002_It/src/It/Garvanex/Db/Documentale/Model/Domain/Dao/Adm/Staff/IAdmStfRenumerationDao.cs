/*
 * Declares delete and save for a Renumeration: Delete returns an int and Save returns a
 * Renumeration.
 */
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm.Staff
{
    public interface IAdmStfRenumerationDao
    {
        int Delete(Renumeration demo);

        Renumeration Save(Renumeration demo);
    }
}
