using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Documentale.Model.Domain.Msg;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao
{
    /// <summary>
    /// One feed per resource; Save returns the saved feed's id.
    /// </summary>
    public interface IFeedsDao
    {
        Feed Get(Resource res);
        decimal Save(Feed feed);
    }
}
