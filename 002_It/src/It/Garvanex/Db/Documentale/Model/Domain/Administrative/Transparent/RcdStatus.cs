/*
 * Lists record states with NotSet at 0; names and values match MeasureStatus, so they stay aligned
 * only if both change together.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent
{
    public enum RcdStatus
    {
        NotSet = 0,
        Published = 1,
        Unpublished = 2,
        Canceled = 3,
        ErrataCorrige = 4,
        UnpublishedCompiled = 5,
    }
}
