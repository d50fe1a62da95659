/*
 * Declares context data access: reading and saving a document's importance within a context,
 * swapping importance between two document-context links, and finding a context by a resource id.
 */
using System;

using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Contesti;
using Intranet.Model.Domain.Documenti;
using System.Data.SqlClient;


namespace Intranet.Model.Domain.Dao
{
    public interface IContextsDao
    {
        String LoadMaxImportance(decimal idContext, decimal idDocType);
        void SaveImportance(DocumentoContesto docCont);
        void SwitchImportance(DocumentoContesto docCont, DocumentoContesto docContToSwitch);
        Contesto getContextByResource(decimal resource);
    }
}
