/*
 * Kinds of payment, where NotSet at zero is the default value of a new PayType.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Payments
{
    public enum PayType
    {
        NotSet = 0,
        Subsidy = 1,
        Renumeration = 2,
        Other = 3,
        SubsidyOrGrant = 4,
        TasksToEmployeesOrConsultants = 5
    }
}
