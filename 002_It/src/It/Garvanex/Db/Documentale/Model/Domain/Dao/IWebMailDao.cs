/*
 * Declares data access for web mail settings, which can be fetched by a WebMail or by a Resource
 * and User pair, with FindAndListExtendedToResource as a second search variant.
 */
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.WebMails;
using System.Collections.Generic;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface IWebMailDao
    {
        WebMail Get(WebMail wm);

        WebMail Get(Resource res, User usr);

        decimal SaveOrUpdate(WebMail wm);

        decimal Delete(WebMail wm);

        List<WebMail> FindAndList(WebMail demo);
        List<WebMail> FindAndListExtendedToResource(WebMail demo);
    }
}
