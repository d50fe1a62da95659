/*
 * Lifecycle states of an attachment or file; NotSet is the default value.
 */
namespace It.Garvanex.Db.Model.View.Attachments
{
    public enum AttachmentStatus { NotSet, NotInserted, Inserted, Published };
}
