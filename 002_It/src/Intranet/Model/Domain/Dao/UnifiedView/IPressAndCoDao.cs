/*
 * Declares the unified press view of documents: loading one by id and relation id, optionally with
 * its text, listing documents by a Documento filter and by zones and categories, and saving
 * documents and their zone and category links.
 */
using System.Collections.Generic;
using Intranet.Model.View.Commons;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.View.PressAndCo;

namespace Intranet.Model.Domain.Dao.UnifiedView
{
    public interface IPressAndCoDao
    {
        List<DocumentoCategoria> DelCategoriesOfDocument(List<DocumentoCategoria> listDocCat);
        List<DocumentoZona> DelZonesOfDocument(List<DocumentoZona> docZon);
        Documento Load(decimal id, decimal idRelazione);
        DocumentoText LoadWithText(decimal id, decimal idRelazione);
        List<Documento> List(Documento doc);
        /// <summary>
        /// This overload takes DocumentoZona and DocumentoCategoria link lists, while the next two
        /// take ZonaGeografica and Categoria lists.
        /// </summary>
        List<Documento> List(Documento doc, List<DocumentoZona> zone, List<DocumentoCategoria> categorie);
        /// <summary>
        /// Takes zones and categories twice, as uzone and ucategorie and as rzone and rcategorie,
        /// whereas the Provenienza overload below takes a single pair.
        /// </summary>
        List<Documento> List(Documento doc, List<ZonaGeografica> uzone, List<Categoria> ucategorie, List<ZonaGeografica> rzone, List<Categoria> rcategorie);
        /// <summary>
        /// Filters by doc's type and by the zones and categories, and returns Provenienza items that
        /// carry only DataEmissione instead of documents.
        /// </summary>
        List<Provenienza> List(Documento doc, List<ZonaGeografica> zone, List<Categoria> categorie);
        List<DocumentoCategoria> SaveCategoriesOfDocument(List<DocumentoCategoria> listDocCat);
        Documento SaveOrUpdate(Documento doc);
        DocumentoText SaveOrUpdateWithText(DocumentoText doc);
        List<DocumentoZona> SaveZonesOfDocument(List<DocumentoZona> docZon);
        /// <summary>
        /// Zones load as IdDenoDesc items, and loading categories also needs a GruppoCategorie.
        /// </summary>
        List<IdDenoDesc> LoadZonesOfDocument(Documento doc);
        List<DocCategoria> LoadCategoriesOfDocument(Documento doc, GruppoCategorie group);
    }
}
