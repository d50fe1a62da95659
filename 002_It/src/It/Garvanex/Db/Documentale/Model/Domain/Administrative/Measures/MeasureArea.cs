/*
 * Lists the areas a measure can belong to, with NotSet at 0, and ContractorSelectionOtherProcedure
 * last at 6, after Others.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures
{
    public enum MeasureArea
    {
        NotSet = 0,
        Authorization = 1,
        ContractorSelection = 2,
        CompetitionsAndTests = 3,
        ContractWithPrivate = 4,
        Others = 5,
        ContractorSelectionOtherProcedure = 6,
    }
}
