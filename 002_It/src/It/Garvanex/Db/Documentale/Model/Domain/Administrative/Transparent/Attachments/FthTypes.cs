/*
 * FthTypes values run from NotSet at 0 to Record and Staff.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments
{
    public enum FthTypes
    {
        NotSet = 0,
        Record = 1,
        Staff = 2,
    }
}
