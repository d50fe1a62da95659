/*
 * Lists measure models, with NotSet at 0 as the default for an unset value.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    public enum MeasureModels
    {
        NotSet = 0,
        PoliticalUnit = 1,
        AdministrativeLeadersAndHeadsOfService = 2,
    }
}
