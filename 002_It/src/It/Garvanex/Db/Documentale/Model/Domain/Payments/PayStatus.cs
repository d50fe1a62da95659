/*
 * Publication states of a payment, where NotSet at zero is the default enum value.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    public enum PayStatus
    {
        NotSet = 0,
        Published = 1,
        Unpublished = 2,
        Canceled = 3,
        ErrataCorrige = 4,
        UnpublishedCompiled = 5
    }
}
