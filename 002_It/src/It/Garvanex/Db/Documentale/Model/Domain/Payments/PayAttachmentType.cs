/*
 * Types of payment attachment document, numbered from UnTyped at zero to Others at eight.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    public enum PayAttachmentType
    {
        UnTyped = 0,
        Project = 1,
        CurriculumBeneficiary = 2,
        Contract = 3,
        Specifications = 4,
        ActOfTheBenefit = 5,
        EntrustmentAct = 6,
        NominationOrJob = 7,
        Others = 8
    }
}
