/*
 * Marks an agenda collection as AddressBook or Calendar, numbered from 1, so 0 matches no member.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Agenda
{
    public enum CollectionType
    {
        AddressBook = 1,
        Calendar = 2,
    }
}
