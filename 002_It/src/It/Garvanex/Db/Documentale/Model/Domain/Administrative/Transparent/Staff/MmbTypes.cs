/*
 * Marks a staff member as Internal or External, with NotSet at 0.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff
{
    public enum MmbTypes
    {
        NotSet = 0,
        Internal = 1,
        External = 2,
    }
}
