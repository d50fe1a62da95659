/*
 * Lists RnmTypes values with NotSet at 0, Fixed members at 1 to 3 and 7, and Var members at 4 to
 * 6.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff
{
    public enum RnmTypes
    {
        NotSet = 0,
        FixedSalaryTable = 1,
        FixedPosition = 2,
        FixedOthers = 3,
        VarPosition = 4,
        VarResult = 5,
        VarOthers = 6,
        FixedAllGross = 7,
    }
}
