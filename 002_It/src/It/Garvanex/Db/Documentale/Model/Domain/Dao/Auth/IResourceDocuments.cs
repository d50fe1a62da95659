/*
 * Declares one check of whether a document id belongs to a resource id.
 */
using It.Garvanex.Db.Documentale.Model.Domain;
using Intranet.Model.Domain.Auth;


namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.Auth
{
    public interface IResourceDocuments
    {
        bool IsDocumentInResource(decimal docid, decimal resourceid);
    }
}
