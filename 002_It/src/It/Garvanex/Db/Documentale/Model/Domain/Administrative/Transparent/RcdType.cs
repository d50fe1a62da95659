/*
 * Lists record types, with NotSet at 0 as the default and values up to 5.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent
{
    public enum RcdType
    {
        NotSet = 0,
        Manager = 1,
        AdministrativePositions = 2,
        ManagerNhs = 3,
        AdministrativePositionsNhs = 4,
        AssignmentsToEmployees = 5,
    }
}
