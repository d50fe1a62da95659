/*
 * Records whether a payment attachment has been inserted, with zero meaning NotSet.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    public enum PayAttachmentStatus
    {
        NotSet = 0,
        NotInserted = 1,
        Inserted = 2
    }
}
