/*
 * Lists the applications with fixed numeric codes from 1 to 3.
 */
namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Const
{
    public enum Application
    {
        Documentale = 1
        , WebMail = 2
        , PalNet = 3
    }
}
