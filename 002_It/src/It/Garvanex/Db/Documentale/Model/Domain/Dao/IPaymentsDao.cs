/*
 * Declares data access for payments, meaning Pay records with their attachments and attachment
 * files, plus a separate PayToEmployeeOrConsultant record. Load and LoadAll exist for Pay,
 * PayAttachment and PayToEmployeeOrConsultant. Publish, Cancel and Update change a Pay, and the
 * Find family filters by status and type given as comma-separated strings.
 */
using It.Garvanex.Db.Documentale.Model.Domain.Payments;
using System;
using System.Collections.Generic;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    public interface IPaymentsDao
    {
        Pay Load(Pay demo);
        Pay LoadAll(Pay demo);

        PayAttachment Load(PayAttachment demo);
        PayAttachment LoadAll(PayAttachment demo);

        /// <summary>
        /// Publish takes a comma-separated type string alongside the Pay, while Cancel takes only
        /// the Pay.
        /// </summary>
        Pay Publish(Pay demo, String commaseparatedtype);
        Pay Cancel(Pay demo);

        Pay Save(Pay demo);
        PayAttachment Save(PayAttachment att);
        PayAttachmentFile Save(PayAttachmentFile demo);
        Pay Update(Pay demo);

        int Delete(Pay demo);
        int DeleteAttachmentFile(PayAttachmentFile demo);

        List<Pay> Find(Pay demo);
        List<Pay> Find(Pay demo, String commaseparatedstatus);

        List<Pay> FindByText(Pay demo, String commaseparatedstatus, String commaseparatedtype);
        List<Pay> FindByPubblication(Pay demo, String commaseparatedstatus, String commaseparatedtype);
        List<Pay> FindPunctualByPubblication(Pay demo, String commaseparatedstatus, String commaseparatedtype);

        List<PayAttachment> Attachments(Pay demo);
        List<PayAttachment> Attachments(PayAttachment att);
        List<PayAttachmentFile> AttachmentFile(PayAttachment demo);

        List<String> FindOffices(Pay demo);
        List<String> FindLiable(Pay demo);
        /// <summary>
        /// Beneficiaries come back as a string-to-string dictionary, and the second overload
        /// narrows them by a comma-separated type list.
        /// </summary>
        Dictionary<String, String> FindBeneficiary(Pay demo);
        Dictionary<String, String> FindBeneficiary(Pay demo, String commaseparatedtype);

        PayToEmployeeOrConsultant Save(PayToEmployeeOrConsultant demo);
        PayToEmployeeOrConsultant Load(PayToEmployeeOrConsultant demo);
        PayToEmployeeOrConsultant LoadAll(PayToEmployeeOrConsultant demo);
        int Delete(PayToEmployeeOrConsultant demo);
    }
}
