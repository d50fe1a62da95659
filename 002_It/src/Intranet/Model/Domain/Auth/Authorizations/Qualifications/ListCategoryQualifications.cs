/*
 * A named serializable list of ModuleCategories, used as the type of
 * Resource.CategoryQualifications.
 */
using System;
using System.Collections.Generic;

namespace Intranet.Model.Domain.Auth.Authorizations.Qualifications
{
    [Serializable]
    public class ListCategoryQualifications : List<ModuleCategories>
    {
    }
}
