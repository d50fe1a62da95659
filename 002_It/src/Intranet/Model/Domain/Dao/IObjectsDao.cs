/*
 * Declares saving and loading of document objects and their Text, where Save takes a
 * DocumentoObject link and returns an Object.
 */
using System;
using Intranet.Model.Domain.Objects;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Documenti;
using System.Data.SqlClient;
using Object = Intranet.Model.Domain.Objects.Object;


namespace Intranet.Model.Domain.Dao
{
    public interface IObjectsDao
    {        
        Object Save(DocumentoObject obj);
        Object Load(decimal id);
        Text SaveText(Text text);
        Text LoadText(Text tx);        
    }
}
