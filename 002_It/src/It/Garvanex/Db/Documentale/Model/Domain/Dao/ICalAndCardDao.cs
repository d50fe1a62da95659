/*
 * Declares data access for CalAndCard entries, which can be fetched by another CalAndCard or by a
 * User, while SaveOrUpdate and Delete return decimal values.
 */
using System.Collections.Generic;
using It.Garvanex.Db.Documentale.Model.Domain.Agenda;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface ICalAndCardDao
    {
        decimal Delete(CalAndCard c);

        List<CalAndCard> FindAndList(CalAndCard demo);

        CalAndCard Get(CalAndCard c);
        CalAndCard Get(User u);

        decimal SaveOrUpdate(CalAndCard c);
    }
}
