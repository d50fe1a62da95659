/*
 * Lists staff roles from TopPosition to Other, with NotSet at 0 for an unset value.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff
{
    public enum RleTypes
    {
        NotSet = 0,
        TopPosition = 1,
        HeadOfDepartment = 2,
        HeadComplexStructure = 3,
        HeadSimpleStructure = 4,
        Other = 5,
    }
}
