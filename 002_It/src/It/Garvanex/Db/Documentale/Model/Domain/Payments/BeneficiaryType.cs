/*
 * Classifies payment beneficiaries, where NotSet at zero is distinct from NotSpecified.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    public enum BeneficiaryType
    {
        NotSet = 0,
        LegalPerson = 1,
        RealPerson = 2,
        NotSpecified = 3
    }
}
