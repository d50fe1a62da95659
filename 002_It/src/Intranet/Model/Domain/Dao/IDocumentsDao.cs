/*
 * Declares document persistence: loading, saving and deleting a Documento, and saving or loading
 * its author, source, contexts, categories, zones and contained objects. Each Save and Del method
 * returns a value of the same type it was given.
 */
using System.Collections.Generic;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.View.PressAndCo;

namespace Intranet.Model.Domain.Dao
{
    public interface IDocumentsDao
    {
        void Delete(Documento doc);
        Documento Load(decimal id);
        Documento Save(Documento doc);
        DocumentoAutore SaveDocumentAuthor(DocumentoAutore docAtr);
        Provenienza LoadDocumentSource(Documento doc);
        Provenienza SaveDocumentSource(Provenienza docSrc);
        List<DocumentoContesto> LoadContextsOfDocument(Documento doc);
        /// <summary>
        /// Unlike the other relation savers, this one takes the owning Documento beside the list.
        /// </summary>
        List<DocumentoContesto> SaveContextsOfDocument(List<DocumentoContesto> contDoc, Documento doc);
        List<DocumentoCategoria> SaveCategoriesOfDocument(List<DocumentoCategoria> docCat);
        /// <summary>
        /// Categories and zones each have a Del method matching their Save method, while contexts
        /// and objects have none.
        /// </summary>
        List<DocumentoCategoria> DelCategoriesOfDocument(List<DocumentoCategoria> docCat);
        List<DocumentoZona> SaveZonesOfDocument(List<DocumentoZona> docZon);
        List<DocumentoZona> DelZonesOfDocument(List<DocumentoZona> docZon);
        /// <summary>
        /// Zones load as ZonaGeografica and categories as DocCategoria, not as the DocumentoZona
        /// and DocumentoCategoria link types that get saved.
        /// </summary>
        List<ZonaGeografica> LoadZonesOfDocument(Documento doc);
        /// <summary>
        /// Four methods load document objects. One takes an existing relations list, and the
        /// WithLinks and WithFileLink variants take a relation id as a decimal.
        /// </summary>
        List<DocumentoObject> LoadObjectsInDocument(Documento doc);
        List<DocumentoObject> LoadObjectsInDocument(Documento doc, List<DocumentoObject> relations);
        List<DocumentoObject> LoadObjectsInDocumentWithLinks(Documento doc, decimal relazioneObjDoc);                
        List<DocumentoObject> SaveObjectsInDocument(List<DocumentoObject> docObj);
        List<DocCategoria> LoadCategoriesOfDocument(Documento doc);
        List<DocumentoObject> LoadObjectsInDocumentWithFileLink(Documento doc, decimal relazioneObjDoc);
    }
}
