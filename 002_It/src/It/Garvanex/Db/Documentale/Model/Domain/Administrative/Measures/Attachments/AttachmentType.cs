/*
 * Classifies measure attachments, with UnTyped at 0 for an unset kind.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments
{
    public enum AttachmentType
    {
        UnTyped = 0,
        Summary = 1,
        DocumentsReference = 2,
    }
}
