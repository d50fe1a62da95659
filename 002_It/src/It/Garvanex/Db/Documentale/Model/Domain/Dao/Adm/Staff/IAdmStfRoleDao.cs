/*
 * Declares save and delete for a Role, plus two string searches for descriptions and offices that
 * each take a text and a filter.
 */
using System;
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Adm.Staff
{
    public interface IAdmStfRoleDao
    {
        int Delete(Role demo);

        Role Save(Role demo);

        List<String> FindDescription(String dsc, String filter);
       
        List<String> FindOffice(String dsc, String filter);
    }
}
