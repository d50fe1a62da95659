/*
 * Element lifecycle states, mirroring AttachmentStatus; NotSet is the default.
 */
namespace It.Garvanex.Db.Model.View.Elements
{
    public enum ElementStatus { NotSet, NotInserted, Inserted, Published };
}
