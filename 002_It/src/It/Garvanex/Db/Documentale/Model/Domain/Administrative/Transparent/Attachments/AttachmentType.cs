/*
 * Classifies attachments of transparency records with NotSet at 0; it shares its name, but no
 * member names, with the measures AttachmentType.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Attachments
{
    public enum AttachmentType
    {
        NotSet = 0,
        ExtremeActConferring = 1,
        CV = 2,
        Assignments = 3,
        AbsenceCauseInapplicability = 4,
        AbsenceCauseIncompatibility = 5,
    }
}
