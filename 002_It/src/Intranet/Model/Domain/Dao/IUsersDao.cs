/*
 * Declares user account data access: passwords and security answers, failure counters, lock state,
 * activity times, searches and lookups, and per-user zone and category preferences within a
 * resource and module.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using Intranet.Model.Domain.Dao;
using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Categorie;

namespace Intranet.Model.Domain.Dao
{
    public interface IUsersDao
    {
        /// <summary>
        /// The overload that takes the old password returns a string, while the one without it
        /// returns a bool.
        /// </summary>
        string ChangePassword(string username, string oldPwd, string newPwd);
        bool ChangePassword(string username, string newPwd);

        bool ChangeQuestionAndAnswer(User newsecuritydata);

        int UpdatePasswordFailureCounter(User demo);
        int UpdateAnswerFailureCounter(User demo);
        int Update(User user);

        int Create(User user);
        int Delete(User user);

        int Lock(User user);
        int UnLock(User user);

        int UpdateLastActivity(User user);
        int UpdateLastLogin(User user);

        List<User> ListByUsername(string username);
        /// <summary>
        /// Paged search. startIndex and endIndex bound the page, and totalRecords receives the full
        /// match count from the page's first row, so it is 0 when the page is empty.
        /// </summary>
        List<User> FindAndList(User demo, int startIndex, int endIndex, out int totalRecords);
        /// <summary>
        /// SearchAndList has the same paging bounds and out total as FindAndList.
        /// </summary>
        List<User> SearchAndList(User demo, int startIndex, int endIndex, out int totalRecords);
        int GetOnLineUser(DateTime lastactivity);

        /// <summary>
        /// Get, GetOnlyRelationalData, GetWithSecurityData and GetByUsernameAndAnswer each take a
        /// User and return a User, so the fields each one fills are set by the implementation.
        /// </summary>
        User Get(User demo);
        User GetOnlyRelationalData(User demo);
        User GetWithSecurityData(User demo);
        User GetByUsernameAndAnswer(User demo);

  
        /// <summary>
        /// Preferences add a User to the resource, module and zone or category key that
        /// IResourcesDao uses for qualifications, and each Save has a matching Del.
        /// </summary>
        int SaveZonePreference(Resource res, Module mod, User user, ZonaGeografica zone);
        int DelZonePreference(Resource res, Module mod, User user, ZonaGeografica zone);

        int SaveCategoryPreference(Resource res, Module mod, User user, Categoria cat);
        int DelCategoryPreference(Resource res, Module mod, User user, Categoria cat);

        int DelProfile(User user);
    }
}
