/*
 * Lists measure states with NotSet at 0, using the same names and values as RcdStatus.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    public enum MeasureStatus
    {
        NotSet = 0,
        Published = 1,
        Unpublished = 2,
        Canceled = 3,
        ErrataCorrige = 4,
        UnpublishedCompiled = 5,
    }
}
