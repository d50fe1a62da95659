/*
 * Reads and writes press documents through SQL Server stored procedures, turning each result row
 * into a Documento graph of contexts, linked objects and provenance, and turning such graphs back
 * into procedure parameters. Every command uses the connection from the inherited Db, and the
 * write methods also bind Db's current transaction, so a caller opens that transaction first and
 * commits or rolls back afterwards. A save writes the document row first and passes the id
 * returned by that call to the linked-object or text procedure. The search overload taking
 * DocumentoZona and DocumentoCategoria lists converts them and delegates to the five-list search,
 * which also fills per-user zone and category flags.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Data;

using It.Garvanex.Db.Model.Domain;
using It.Garvanex.Db.Model.Domain.Dao;

using Intranet.Model.Domain.Auth;
using Intranet.Model.Domain.Categorie;
using Intranet.Model.Domain.Documenti;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.ZoneGeografiche;

using Intranet.Model.View.PressAndCo;
using Intranet.Model.View.Commons;
using Intranet.Model.Domain.Dao.UnifiedView;
using Intranet.Model.Domain.Objects;

namespace Intranet.Model.Domain.Dao.StoredProcedure.UnifiedView
{
    /// <summary>
    /// Data-access class for press documents. Each method builds its own SqlCommand for each call,
    /// and the class keeps no state of its own beyond the connection manager that both constructors
    /// hand to the base class. One instance can therefore serve any number of calls that share that
    /// connection and its transaction.
    /// </summary>
    public class PressAndCoDaoSp : BaseDaoSp, IPressAndCoDao
    {
        /// <summary>
        /// COstruttore della classe
        /// </summary>
        /// <param name="db">connessione a db</param>
        public PressAndCoDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        {
        }

        /// <summary>
        /// COstruttore della classe
        /// </summary>
        /// <param name="db">connessione a db</param>
        public PressAndCoDaoSp(IConnectionReaper db)
            : base(db)
        {
        }

        /// <summary>
        /// Carica un documento
        /// </summary>
        /// <param name="id">identificativo univoco del documento</param>
        /// <param name="idRelazione">tipo di relazione tra documento e oggetto legato ad esso</param>
        /// <returns>documento caricato</returns>
        public Documento Load(decimal id, decimal idRelazione)
        {
            // Stays null when the procedure returns no row, so callers of Load must test the
            // result for null before using it.
            Documento doc = null;
            // The catch below only rethrows the SqlException with "throw;", which keeps the
            // original stack. Nothing is rolled back or cleaned up here, and exceptions of other
            // types pass through untouched.
            try
            {
                //* Richiamata store procedure di cerca per un documento */
                SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_VIS", Db.getConnection());
                // With CommandType.StoredProcedure, the command text is treated as a procedure
                // name and the parameters below are bound by name, instead of being run as an ad
                // hoc batch.
                cmd.CommandType = CommandType.StoredProcedure;

                // Both keys are typed Decimal to match the decimal identifiers used throughout the
                // domain model.
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);

                // The relation id is sent to the procedure and is also copied straight into the
                // returned DocumentoObject, because the row is never read for a relation column in
                // this method.
                cmd.Parameters["@Id_Documento"].Value = id;
                cmd.Parameters["@Id_Relazione"].Value = idRelazione;

                //* Leggi il risultato */
                using SqlDataReader dr = cmd.ExecuteReader();
                // Only the first row is read and any further rows are ignored, so the result
                // always holds exactly one context and one linked object. Columns that are NULL
                // fall back to fixed defaults: 0 for ids and for Pagina, DateTime.MinValue for
                // dates, null for strings, and true for Pubblicato. An unpublished document is
                // therefore seen as such only when the column holds false.
                if (dr.Read())
                {
                    //* Ricavo contesti del documento */
                    List<DocumentoContesto> docConts = new List<DocumentoContesto>();
                    // Dates are read by converting the column value to text and back with
                    // DateTime.Parse, which uses the current culture's formats for both steps. The
                    // context's IdDocumento is the argument id, not a column.
                    docConts.Add(new DocumentoContesto()
                    {
                        IdDocumento = id,
                        IdContesto = (dr["Id_Contesto"] as decimal?) ?? 0,
                        DataPubblicazioneInizio = dr["Data_Pubblicazione_Inizio"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Inizio"].ToString()) : DateTime.MinValue,
                        DataPubblicazioneFine = dr["Data_Pubblicazione_Fine"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Fine"].ToString()) : DateTime.MinValue,
                        Importanza = dr["Importanza"] != DBNull.Value ? dr["Importanza"].ToString() : null,
                        Pubblicato = (dr["Pubblicato"] as bool?) ?? true
                    });

                    //* Ricavo oggetti legati a documento */
                    List<DocumentoObject> docObjs = new List<DocumentoObject>();

                    // The linked object's importance comes from the Importance column, while the
                    // context's importance above comes from Importanza; these are two different
                    // columns of the same row. Load builds a plain Provenienza, so the Fonte name
                    // column that List reads into ProvenienzaFonte is not read here.
                    docObjs.Add(new DocumentoObject()
                    {
                        IdObject = new Model.Domain.Objects.Object()
                        {
                            Id = (dr["Id_Object"] as decimal?) ?? 0,
                            Title = dr["Title"] != DBNull.Value ? dr["Title"].ToString() : null,
                            Abstract = dr["Abstract"] != DBNull.Value ? dr["Abstract"].ToString() : null,
                            DateCreated = dr["Date_Created"] != DBNull.Value ? DateTime.Parse(dr["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = dr["Date_Modified"] != DBNull.Value ? DateTime.Parse(dr["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = dr["Search_Keys"] != DBNull.Value ? dr["Search_Keys"].ToString() : null,
                            Type = (dr["Id_Type"] as decimal?) ?? 0
                        },
                        IdDocumento = id,
                        IdRelazione = idRelazione,
                        Importanza = dr["Importance"] != DBNull.Value ? dr["Importance"].ToString() : null
                    });

                    //* Ricavo Documento */
                    doc = new Documento()
                    {
                        Id = (dr["Id"] as decimal?) ?? 0,
                        DataCreazione = dr["Data_Creazione"] != DBNull.Value ? DateTime.Parse(dr["Data_Creazione"].ToString()) : DateTime.MinValue,
                        DataModifica = dr["Data_Modifica"] != DBNull.Value ? DateTime.Parse(dr["Data_Modifica"].ToString()) : DateTime.MinValue,
                        IdStato = new DocumentoStato()
                        {
                            Id = (dr["Id_Stato"] as decimal?) ?? 0
                        },
                        IdTipologia = new DocumentoTipologia()
                        {
                            Id = (dr["Id_Tipologia"] as decimal?) ?? 0
                        },
                        IdResource = new Resource()
                        {
                            Id = (dr["Id_Resource"] as decimal?) ?? 0
                        },
                        Provenienza = new Provenienza()
                        {
                            IdDocumento = id,
                            IdFonte = (dr["Id_Fonte"] as decimal?) ?? 0,
                            Autore = dr["Autore"] != DBNull.Value ? dr["Autore"].ToString() : null,
                            Pagina = (dr["Pagina"] as int?) ?? 0,
                            DataEmissione = dr["Data_Emissione"] != DBNull.Value ? DateTime.Parse(dr["Data_Emissione"].ToString()) : DateTime.MinValue,
                            DataTermine = dr["Data_Termine"] != DBNull.Value ? DateTime.Parse(dr["Data_Termine"].ToString()) : DateTime.MinValue,
                        },
                        Contesti = docConts,
                        Oggetti = docObjs
                    };
                }

                // Closes the reader as soon as mapping is done. On a connection without multiple
                // active result sets, no other command can run while a reader is open on it. The
                // using declaration would also dispose it when the scope ends.
                dr.Close();

            }
            catch (SqlException)
            {
                // Rethrows unchanged, so callers see the raw SqlException.
                throw;
            }

            // Null when no row matched; otherwise the single-row document built above.
            return doc;
        }

        /// <summary>
        /// Salva o Aggiorna o un Documento
        /// </summary>
        /// <param name="doc">documento da salvare o aggiornare</param>
        /// <returns>documento salvato o aggiornato</returns>
        public Documento SaveOrUpdate(Documento doc)
        {
            //* Inserisco documento.*/
            SqlCommand spDoc = new SqlCommand("SP_DOC_PressAndCo_REG", Db.getConnection(), Db.getTransaction());
            // The transaction is given both in the constructor and here; either one alone binds
            // the command to Db's current transaction. SqlClient requires that binding whenever
            // the connection has a local transaction open.
            spDoc.Transaction = Db.getTransaction();
            spDoc.CommandType = CommandType.StoredProcedure;

            // The document procedure takes nine parameters. All of them come from the document
            // itself, its three id holders and its Provenienza, so none of these may be null.
            spDoc.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Stato", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Resource", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Fonte", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Autore", SqlDbType.NVarChar);
            // Pagina is an int in the model but is declared Decimal here. It goes through the
            // shared converter helper, unlike the dates below, which are checked inline.
            spDoc.Parameters.Add("@Pagina", SqlDbType.Decimal);
            // SmallDateTime has a narrower range than DateTime and only minute precision. Values
            // outside its range fail when the command executes, and seconds are rounded to the
            // minute.
            spDoc.Parameters.Add("@Data_Emissione", SqlDbType.SmallDateTime);
            spDoc.Parameters.Add("@Data_Termine", SqlDbType.SmallDateTime);


            // doc.Id is sent as given. Whatever single value the procedure then returns replaces
            // it.
            spDoc.Parameters["@Id_Documento"].Value = doc.Id;
            spDoc.Parameters["@Id_Stato"].Value = doc.IdStato.Id;
            spDoc.Parameters["@Id_Resource"].Value = doc.IdResource.Id;
            spDoc.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id;
            spDoc.Parameters["@Id_Fonte"].Value = doc.Provenienza.IdFonte;
            spDoc.Parameters["@Autore"].Value = doc.Provenienza.Autore;
            spDoc.Parameters["@Pagina"].Value = It.Garvanex.Helper.Dao.Sql.DbValueConverter.getDbValueFromInt(doc.Provenienza.Pagina);
            // DateTime.MinValue is the model's marker for "no date". It is sent as DBNull,
            // mirroring the read side that maps NULL back to MinValue, and it never reaches the
            // SmallDateTime range check. For example, an unset DataEmissione is sent as NULL,
            // while a set one is sent as its value.
            spDoc.Parameters["@Data_Emissione"].Value = doc.Provenienza.DataEmissione.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataEmissione;
            spDoc.Parameters["@Data_Termine"].Value = doc.Provenienza.DataTermine.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataTermine;

            // ExecuteScalar returns the first column of the first row, and the cast expects that
            // value to be a decimal; a NULL or non-decimal result makes the cast throw. For
            // example, if the procedure returns 1234 for a document saved with Id 0, doc.Id
            // becomes 1234, and the object procedure below receives that value.
            doc.Id = (decimal)spDoc.ExecuteScalar();

            //* Inserisco Oggetto Documento */
            Model.Domain.Objects.Object obj = doc.Oggetti[0].IdObject;
            // Only the first linked object, Oggetti[0], is written; later entries in Oggetti are
            // not sent. If Oggetti is empty, indexing it throws before any object call is made.
            SqlCommand spObj = new SqlCommand("SP_DOC_Documenti_X_Objects_REG", Db.getConnection(), Db.getTransaction());
            // This command joins the same transaction as the document command, so both writes
            // commit or roll back together with the caller's transaction.
            spObj.Transaction = Db.getTransaction();
            spObj.CommandType = CommandType.StoredProcedure;

            // Parameters are declared in one order and assigned in another. Binding is by name, so
            // the order of declaration does not matter.
            spObj.Parameters.Add("@Id_Object", SqlDbType.Decimal);
            spObj.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            spObj.Parameters.Add("@Title", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Abstract", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Id_Type", SqlDbType.Decimal);
            spObj.Parameters.Add("@Search_Keys", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);
            spObj.Parameters.Add("@Importanza", SqlDbType.NVarChar);
                        
            // This must come after the document call: doc.Id now holds the id returned above, and
            // that id links the object row to the document.
            spObj.Parameters["@Id_Documento"].Value = doc.Id;
            spObj.Parameters["@Id_Object"].Value = obj.Id;
            // A null Title, Abstract or SearchKeys is turned into DBNull, so the procedure
            // receives SQL NULL for these optional strings.
            spObj.Parameters["@Title"].Value = obj.Title ?? (object)DBNull.Value;
            spObj.Parameters["@Abstract"].Value = obj.Abstract ?? (object)DBNull.Value;
            spObj.Parameters["@Id_Type"].Value = obj.Type;
            spObj.Parameters["@Search_Keys"].Value = obj.SearchKeys ?? (object)DBNull.Value;
            // The relation and importance come from the DocumentoObject wrapper, not from the
            // Object it holds.
            spObj.Parameters["@Id_Relazione"].Value = doc.Oggetti[0].IdRelazione;
            spObj.Parameters["@Importanza"].Value = doc.Oggetti[0].Importanza;

            // The object procedure's scalar result replaces the object's id. The caller's own
            // instance therefore ends up holding both ids, the document's and the object's.
            doc.Oggetti[0].IdObject.Id = (decimal)spObj.ExecuteScalar();

            // Returns the same instance that was passed in, now carrying the ids, not a copy.
            return doc;
        }

        /// <summary>
        /// Carica una lista di documenti
        /// </summary>
        /// <param name="doc">documento contenente il criterio di ricerca</param>
        /// <returns>ritorna la lista di documenti che soddisfano il criterio di ricerca passato come parametro</returns>
        public List<Documento> List(Documento doc)
        {
            // Starts as an empty list, so a search that matches nothing returns an empty list
            // rather than null.
            List<Documento> listDoc = new List<Documento>();

            try
            {
                //* Richiamata store procedure di cerca */
                SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_LIST", Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;

                // The search criteria are read from an example document rather than from separate
                // arguments. Tipologia and relation are always sent as given; title, dates and
                // source are sent as NULL when unset (a null title, a MinValue date, or a source
                // id of 0).
                cmd.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);
                cmd.Parameters.Add("@Titolo", SqlDbType.NVarChar);
                cmd.Parameters.Add("@DataEmissione", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@DataTermine", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@Source", SqlDbType.Decimal);

                cmd.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id;
                // The relation and title come from Oggetti[0], so the caller must supply at least
                // one linked object, and its IdObject must not be null.
                cmd.Parameters["@Id_Relazione"].Value = doc.Oggetti[0].IdRelazione;
                cmd.Parameters["@Titolo"].Value = doc.Oggetti[0].IdObject.Title ?? (object)DBNull.Value;
                cmd.Parameters["@DataEmissione"].Value = doc.Provenienza.DataEmissione.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataEmissione;
                cmd.Parameters["@DataTermine"].Value = doc.Provenienza.DataTermine.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataTermine;
                // A source id of 0 means no source and is sent as NULL. For example, IdFonte 0 is
                // sent as NULL, and IdFonte 7 is sent as 7.
                cmd.Parameters["@Source"].Value = doc.Provenienza.IdFonte == 0 ? DBNull.Value : (object)doc.Provenienza.IdFonte;

                //* Leggi il risultato */
                using SqlDataReader dr = cmd.ExecuteReader();

                // Each row becomes its own document graph with one context and one linked object.
                // Rows are not grouped, so two rows with the same Id produce two separate
                // documents.
                while (dr.Read())
                {
                    //* Ricavo contesti del documento */
                    List<DocumentoContesto> docConts = new List<DocumentoContesto>();
                    docConts.Add(new DocumentoContesto()
                    {
                        IdDocumento = (dr["Id"] as decimal?) ?? 0,
                        IdContesto = (dr["Id_Contesto"] as decimal?) ?? 0,
                        DataPubblicazioneInizio = dr["Data_Pubblicazione_Inizio"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Inizio"].ToString()) : DateTime.MinValue,
                        DataPubblicazioneFine = dr["Data_Pubblicazione_Fine"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Fine"].ToString()) : DateTime.MinValue,
                        Importanza = dr["Importanza"] != DBNull.Value ? dr["Importanza"].ToString() : null,
                        Pubblicato = (dr["Pubblicato"] as bool?) ?? true
                    });

                    //* Ricavo oggetti legati a documento */
                    List<DocumentoObject> docObjs = new List<DocumentoObject>();
                    // Unlike Load, the document id and the relation come from the row's Id and
                    // Id_Relazione columns, because no single id was passed in. Provenienza here
                    // is a ProvenienzaFonte that also carries the Fonte name column.
                    docObjs.Add(new DocumentoObject()
                    {
                        IdObject = new Model.Domain.Objects.Object()
                        {
                            Id = (dr["Id_Object"] as decimal?) ?? 0,
                            Title = dr["Title"] != DBNull.Value ? dr["Title"].ToString() : null,
                            Abstract = dr["Abstract"] != DBNull.Value ? dr["Abstract"].ToString() : null,
                            DateCreated = dr["Date_Created"] != DBNull.Value ? DateTime.Parse(dr["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = dr["Date_Modified"] != DBNull.Value ? DateTime.Parse(dr["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = dr["Search_Keys"] != DBNull.Value ? dr["Search_Keys"].ToString() : null,
                            Type = (dr["Id_Type"] as decimal?) ?? 0
                        },
                        IdDocumento = (dr["Id"] as decimal?) ?? 0,
                        IdRelazione = (dr["Id_Relazione"] as decimal?) ?? 0,
                        Importanza = dr["Importance"] != DBNull.Value ? dr["Importance"].ToString() : null
                    });

                    //* Ricavo Documento */
                    Documento outDoc = new Documento()
                    {
                        Id = (dr["Id"] as decimal?) ?? 0,
                        DataCreazione = dr["Data_Creazione"] != DBNull.Value ? DateTime.Parse(dr["Data_Creazione"].ToString()) : DateTime.MinValue,
                        DataModifica = dr["Data_Modifica"] != DBNull.Value ? DateTime.Parse(dr["Data_Modifica"].ToString()) : DateTime.MinValue,
                        IdStato = new DocumentoStato()
                        {
                            Id = (dr["Id_Stato"] as decimal?) ?? 0
                        },
                        IdTipologia = new DocumentoTipologia()
                        {
                            Id = (dr["Id_Tipologia"] as decimal?) ?? 0
                        },
                        IdResource = new Resource()
                        {
                            Id = (dr["Id_Resource"] as decimal?) ?? 0
                        },
                        Provenienza = new ProvenienzaFonte()
                        {
                            IdDocumento = (dr["Id"] as decimal?) ?? 0,
                            IdFonte = (dr["Id_Fonte"] as decimal?) ?? 0,
                            Fonte = dr["Fonte"] != DBNull.Value ? dr["Fonte"].ToString() : null,
                            Autore = dr["Autore"] != DBNull.Value ? dr["Autore"].ToString() : null,
                            Pagina = (dr["Pagina"] as int?) ?? 0,
                            DataEmissione = dr["Data_Emissione"] != DBNull.Value ? DateTime.Parse(dr["Data_Emissione"].ToString()) : DateTime.MinValue,
                            DataTermine = dr["Data_Termine"] != DBNull.Value ? DateTime.Parse(dr["Data_Termine"].ToString()) : DateTime.MinValue,
                        },
                        Contesti = docConts,
                        Oggetti = docObjs
                    };

                    // Documents keep the order in which the procedure returns rows.
                    listDoc.Add(outDoc);
                }

                // The reader is closed before the connection is used again.
                dr.Close();
            }
            catch (SqlException)
            {
                throw;
            }

            // The list is never null; it may be empty.
            return listDoc;
        }

        /// <summary>
        /// ridefinizione del metodo List che permette di caricare la lista di possibili fonti per il documento passato
        /// come parametro
        /// </summary>
        /// <param name="doc">documento a cui si riferiscono le fonti da caricare</param>
        /// <param name="zone">lista delle zone che devono essere presenti in tutte le fonti</param>
        /// <param name="categorie">lista delle categorie che devono essere presenti in tutte le fonti</param>
        /// <returns>lists delle possibili fonti del documento</returns>
        public List<Provenienza> List(Documento doc, List<ZonaGeografica> zone, List<Categoria> categorie)
        {
            // Only the tipologia of doc is read, along with the two filter lists. Each result is a
            // ProvenienzaFonte stored under its base type Provenienza.
            List<Provenienza> listProv = new List<Provenienza>();

            try
            {
                //* Richiamata store procedure di cerca */
                SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_Provenienza_LIST", Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;

                // Zones and categories are sent as single NVarChar parameters that hold
                // comma-separated ids, not as one parameter per item.
                cmd.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
                cmd.Parameters.Add("@ZoneRisorsa", SqlDbType.NVarChar);
                cmd.Parameters.Add("@CategorieRisorsa", SqlDbType.NVarChar);

                // Unlike List(Documento), a tipologia id of 0 is sent here as NULL.
                cmd.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id != 0 ? doc.IdTipologia.Id : (object)DBNull.Value;

                // A null or empty zone list is sent as NULL; otherwise the zone ids are joined
                // with commas.
                if (zone == null || zone.Count == 0)
                {
                    cmd.Parameters["@ZoneRisorsa"].Value = DBNull.Value;
                }
                else
                {
                    // The first id starts the string, and each later id is appended after a comma.
                    // For example, zones with ids 3, 5 and 9 give "3,5,9". Ids are formatted with
                    // decimal's default ToString.
                    string strZone = ""; foreach (ZonaGeografica z in zone) if (strZone.Equals("")) strZone = z.Id.ToString(); else strZone = strZone + "," + z.Id;
                    cmd.Parameters["@ZoneRisorsa"].Value = strZone;
                }

                // Categories follow the same rule as zones: a null or empty list is sent as NULL,
                // and otherwise the ids are joined with commas.
                if (categorie == null || categorie.Count == 0)
                {
                    cmd.Parameters["@CategorieRisorsa"].Value = DBNull.Value;
                }
                else
                {
                    // The same join applied to category ids; for example, ids 12 and 40 give
                    // "12,40".
                    string strCat = ""; foreach (Categoria c in categorie) if (strCat.Equals("")) strCat = c.Id.ToString(); else strCat = strCat + "," + c.Id;
                    cmd.Parameters["@CategorieRisorsa"].Value = strCat;
                }

                //* Leggi il risultato */
                using SqlDataReader dr = cmd.ExecuteReader();


                // Only Data_Emissione is read from each row; every other field is set to zero,
                // null or MinValue. The result is therefore a list of emission dates, each wrapped
                // in a provenance object, in row order.
                while (dr.Read())
                {
                    Provenienza outProv = new ProvenienzaFonte()
                    {
                        IdDocumento = 0,
                        IdFonte = 0,
                        Fonte = null,
                        Autore = null,
                        Pagina = 0,
                        DataEmissione = dr["Data_Emissione"] != DBNull.Value ? DateTime.Parse(dr["Data_Emissione"].ToString()) : DateTime.MinValue,
                        DataTermine = DateTime.MinValue
                    };

                    listProv.Add(outProv);
                }

                dr.Close();
            }
            catch (SqlException)
            {
                throw;
            }

            // An empty list when the procedure returns no rows.
            return listProv;
        }

        /// <summary>
        /// ridefinizione del metodo list che ricerca i first di un documento utilizzando la zona e la categoria
        /// </summary>
        /// <param name="doc">documento con eventuali filtri da aplicare</param>
        /// <param name="zone">lista delle zone geografiche del documento</param>
        /// <param name="categorie">lista delle categorie del documento</param>
        /// <returns>lista di risultati della ricerca strutturati come lista di documenti</returns>
        public List<Documento> List(Documento doc, List<DocumentoZona> zone, List<DocumentoCategoria> categorie)
        {
            // Converts the document-link lists into plain zone and category lists that hold only
            // the ids. Both arguments are enumerated directly, so neither may be null; empty lists
            // are fine and turn into NULL filters further down.
            List<ZonaGeografica> lZone = new List<ZonaGeografica>();
            foreach (DocumentoZona z in zone)
            {
                lZone.Add(new ZonaGeografica() { Id = z.IdZona });
            }
            List<Categoria> lCat = new List<Categoria>();
            foreach (DocumentoCategoria c in categorie)
            {
                lCat.Add(new Categoria() { Id = c.IdCategoria });
            }
            // The converted lists are passed as the resource filters, and the user lists are
            // passed as null. Because the user lists are null, ZoneCheck and CategoryCheck are not
            // read from the rows for results of this overload.
            return List(doc, null, null, lZone, lCat);
        }

        public List<Documento> List(Documento doc, List<ZonaGeografica> uzone, List<Categoria> ucategorie, List<ZonaGeografica> rzone, List<Categoria> rcategorie)
        {
            List<Documento> listDoc = new List<Documento>();

            try
            {
                //* Richiamata store procedure di cerca */
                SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_All_Search_LIST", Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;

                // Eighteen parameters are declared, and every one of them receives a value below,
                // either real data or DBNull. This keeps a parameter from being left without a
                // value.
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);
                cmd.Parameters.Add("@Titolo", SqlDbType.NVarChar);
                cmd.Parameters.Add("@Abstract", SqlDbType.NVarChar);
                cmd.Parameters.Add("@Autore", SqlDbType.NVarChar);
                cmd.Parameters.Add("@DataEmissione", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@DataEmissioneTo", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@DataTermine", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@DataTermineTo", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@Source", SqlDbType.Decimal);
                cmd.Parameters.Add("@ZoneRisorsa", SqlDbType.NVarChar);
                cmd.Parameters.Add("@ZoneUtente", SqlDbType.NVarChar);
                cmd.Parameters.Add("@CategorieRisorsa", SqlDbType.NVarChar);
                cmd.Parameters.Add("@CategorieUtente", SqlDbType.NVarChar);
                cmd.Parameters.Add("@Sopratitolo", SqlDbType.NVarChar);
                cmd.Parameters.Add("@Sottotitolo", SqlDbType.NVarChar);
                cmd.Parameters.Add("@Text", SqlDbType.NVarChar);

                // A document id or tipologia of 0 is sent as NULL, but the relation id is always
                // sent. Title and abstract come from Oggetti[0], so that entry must exist.
                cmd.Parameters["@Id_Documento"].Value = doc.Id != 0 ? doc.Id : (object)DBNull.Value;
                cmd.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id != 0 ? doc.IdTipologia.Id : (object)DBNull.Value;
                cmd.Parameters["@Id_Relazione"].Value = doc.Oggetti[0].IdRelazione;
                cmd.Parameters["@Titolo"].Value = doc.Oggetti[0].IdObject.Title ?? (object)DBNull.Value;
                cmd.Parameters["@Abstract"].Value = doc.Oggetti[0].IdObject.Abstract ?? (object)DBNull.Value;
                // A null Autore becomes NULL. Zero, MinValue and null are the markers for "no
                // filter" across all these fields.
                cmd.Parameters["@Autore"].Value = doc.Provenienza.Autore ?? (object)DBNull.Value;
                cmd.Parameters["@DataEmissione"].Value = doc.Provenienza.DataEmissione.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataEmissione;
                // The upper date bounds exist only on DocumentoTextDateTo. For any other document
                // type, both "To" parameters are NULL. For example, a DocumentoTextDateTo with
                // DataEmissione set and DataEmissioneTo left at MinValue sends a lower bound and a
                // NULL upper bound.
                if (doc is DocumentoTextDateTo) cmd.Parameters["@DataEmissioneTo"].Value = ((DocumentoTextDateTo)doc).DataEmissioneTo.Equals(DateTime.MinValue) ? DBNull.Value : (object)((DocumentoTextDateTo)doc).DataEmissioneTo;
                else cmd.Parameters["@DataEmissioneTo"].Value = DBNull.Value;
                cmd.Parameters["@DataTermine"].Value = doc.Provenienza.DataTermine.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataTermine;
                if (doc is DocumentoTextDateTo) cmd.Parameters["@DataTermineTo"].Value = ((DocumentoTextDateTo)doc).DataTermineTo.Equals(DateTime.MinValue) ? DBNull.Value : (object)((DocumentoTextDateTo)doc).DataTermineTo;
                else cmd.Parameters["@DataTermineTo"].Value = DBNull.Value;
                cmd.Parameters["@Source"].Value = doc.Provenienza.IdFonte == 0 ? DBNull.Value : (object)doc.Provenienza.IdFonte;
                // The search document's second and third linked objects, when present, supply the
                // Sopratitolo and Sottotitolo filters through their Title. With fewer entries,
                // those filters are NULL. For example, a document with a single linked object
                // sends NULL for both.
                if (doc.Oggetti.Count > 1)
                    cmd.Parameters["@Sopratitolo"].Value = doc.Oggetti[1].IdObject.Title ?? (object)DBNull.Value;
                else
                    cmd.Parameters["@Sopratitolo"].Value = DBNull.Value;
                // Index 2 is read only when there are at least three entries, so a two-entry
                // document sets Sopratitolo only.
                if (doc.Oggetti.Count > 2)
                    cmd.Parameters["@Sottotitolo"].Value = doc.Oggetti[2].IdObject.Title ?? (object)DBNull.Value;
                else
                    cmd.Parameters["@Sottotitolo"].Value = DBNull.Value;
                // The text filter applies only to a DocumentoText. Its Text.TextPlain is sent;
                // NULL is sent when Text is null or when the document is of any other type.
                cmd.Parameters["@Text"].Value = (doc is DocumentoText) ? (((DocumentoText)doc).Text == null ? (object)DBNull.Value : ((DocumentoText)doc).Text.TextPlain) : DBNull.Value;

                //* Setting valori per i parametri di zona nelle risorse */
                if (rzone == null || rzone.Count == 0)
                {
                    // A null or empty resource zone list is sent as NULL.
                    cmd.Parameters["@ZoneRisorsa"].Value = DBNull.Value;
                }
                else
                {
                    // The same comma join as in the provenance lookup; for example, resource zone
                    // ids 4 and 11 give "4,11".
                    string strZone = ""; foreach (ZonaGeografica z in rzone) if (strZone.Equals("")) strZone = z.Id.ToString(); else strZone = strZone + "," + z.Id;
                    cmd.Parameters["@ZoneRisorsa"].Value = strZone;
                }

                //* Setting valori per i parametri di zona dell'utente */
                if (uzone == null || uzone.Count == 0)
                {
                    // User zones travel in their own parameter and are never merged with the
                    // resource zones above.
                    cmd.Parameters["@ZoneUtente"].Value = DBNull.Value;
                }
                else
                {
                    // Joins the user zone ids with commas, in list order.
                    string strZone = ""; foreach (ZonaGeografica z in uzone) if (strZone.Equals("")) strZone = z.Id.ToString(); else strZone = strZone + "," + z.Id;
                    cmd.Parameters["@ZoneUtente"].Value = strZone;
                }

                //* Setting valori per i parametri di categoria nelle risorse */
                if (rcategorie == null || rcategorie.Count == 0)
                {
                    // A null or empty resource category list is sent as NULL.
                    cmd.Parameters["@CategorieRisorsa"].Value = DBNull.Value;
                }
                else
                {
                    // Joins the resource category ids with commas.
                    string strCat = ""; foreach (Categoria c in rcategorie) if (strCat.Equals("")) strCat = c.Id.ToString(); else strCat = strCat + "," + c.Id;
                    cmd.Parameters["@CategorieRisorsa"].Value = strCat;
                }
                //* Setting valori per i parametri di categoria dell'utente */
                if (ucategorie == null || ucategorie.Count == 0)
                {
                    // With no user categories, @CategorieUtente is NULL and CategoryCheck is left
                    // unset on every result.
                    cmd.Parameters["@CategorieUtente"].Value = DBNull.Value;
                }
                else
                {
                    // Joins the user category ids with commas.
                    string strCat = ""; foreach (Categoria c in ucategorie) if (strCat.Equals("")) strCat = c.Id.ToString(); else strCat = strCat + "," + c.Id;
                    cmd.Parameters["@CategorieUtente"].Value = strCat;
                }
                //* Leggi il risultato */
                using SqlDataReader dr = cmd.ExecuteReader();

                // Each row always yields exactly three linked objects in a fixed order: the title
                // at index 0, Sopratitolo at 1 and Sottotitolo at 2. These match the indices this
                // method reads from the search document. The title entry takes its relation from
                // the search document's Oggetti[0]. The other two get the fixed relation values 42
                // and 41 and carry only an id and a title from the row.
                while (dr.Read())
                {
                    //* Ricavo contesti del documento */
                    List<DocumentoContesto> docConts = new List<DocumentoContesto>();
                    // The context, linked objects and provenance all take their document id from
                    // the row's Id column.
                    docConts.Add(new DocumentoContesto()
                    {
                        IdDocumento = (dr["Id"] as decimal?) ?? 0,
                        IdContesto = (dr["Id_Contesto"] as decimal?) ?? 0,
                        DataPubblicazioneInizio = dr["Data_Pubblicazione_Inizio"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Inizio"].ToString()) : DateTime.MinValue,
                        DataPubblicazioneFine = dr["Data_Pubblicazione_Fine"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Fine"].ToString()) : DateTime.MinValue,
                        Importanza = dr["Importanza"] != DBNull.Value ? dr["Importanza"].ToString() : null,
                        Pubblicato = (dr["Pubblicato"] as bool?) ?? true
                    });

                    //* Ricavo oggetti legati a documento */
                    List<DocumentoObject> docObjs = new List<DocumentoObject>();
                    //* Titolo */
                    docObjs.Add(new DocumentoObject()
                    {
                        IdObject = new Model.Domain.Objects.Object()
                        {
                            Id = (dr["Id_Object"] as decimal?) ?? 0,
                            Title = dr["Title"] != DBNull.Value ? dr["Title"].ToString() : null,
                            Abstract = dr["Abstract"] != DBNull.Value ? dr["Abstract"].ToString() : null,
                            DateCreated = dr["Date_Created"] != DBNull.Value ? DateTime.Parse(dr["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = dr["Date_Modified"] != DBNull.Value ? DateTime.Parse(dr["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = dr["Search_Keys"] != DBNull.Value ? dr["Search_Keys"].ToString() : null,
                            Type = (dr["Id_Type"] as decimal?) ?? 0
                        },
                        IdDocumento = (dr["Id"] as decimal?) ?? 0,
                        IdRelazione = doc.Oggetti[0].IdRelazione,
                        Importanza = null
                    });
                    //* Sopratitolo */
                    docObjs.Add(new DocumentoObject()
                    {
                        IdObject = new Model.Domain.Objects.Object()
                        {
                            Id = (dr["Id_Sopratitolo"] as decimal?) ?? 0,
                            Title = dr["Sopratitolo"] != DBNull.Value ? dr["Sopratitolo"].ToString() : null,
                            Abstract = null,
                            DateCreated = DateTime.MinValue,
                            DateModified = DateTime.MinValue,
                            SearchKeys = null,
                            Type = 0
                        },
                        IdDocumento = (dr["Id"] as decimal?) ?? 0,
                        IdRelazione = 42,
                        Importanza = null
                    });
                    //* Sottotitolo */
                    docObjs.Add(new DocumentoObject()
                    {
                        IdObject = new Model.Domain.Objects.Object()
                        {
                            Id = (dr["Id_Sottotitolo"] as decimal?) ?? 0,
                            Title = dr["Sottotitolo"] != DBNull.Value ? dr["Sottotitolo"].ToString() : null,
                            Abstract = null,
                            DateCreated = DateTime.MinValue,
                            DateModified = DateTime.MinValue,
                            SearchKeys = null,
                            Type = 0
                        },
                        IdDocumento = (dr["Id"] as decimal?) ?? 0,
                        IdRelazione = 41,
                        Importanza = null
                    });

                    //* Ricavo Documento */
                    DocumentoUserCheck outDoc = new DocumentoUserCheck()
                    {
                        Id = (dr["Id"] as decimal?) ?? 0,
                        DataCreazione = dr["Data_Creazione"] != DBNull.Value ? DateTime.Parse(dr["Data_Creazione"].ToString()) : DateTime.MinValue,
                        DataModifica = dr["Data_Modifica"] != DBNull.Value ? DateTime.Parse(dr["Data_Modifica"].ToString()) : DateTime.MinValue,
                        IdStato = new DocumentoStato()
                        {
                            Id = (dr["Id_Stato"] as decimal?) ?? 0
                        },
                        IdTipologia = new DocumentoTipologia()
                        {
                            Id = (dr["Id_Tipologia"] as decimal?) ?? 0
                        },
                        IdResource = new Resource()
                        {
                            Id = (dr["Id_Resource"] as decimal?) ?? 0
                        },
                        Provenienza = new ProvenienzaFonte()
                        {
                            IdDocumento = (dr["Id"] as decimal?) ?? 0,
                            IdFonte = (dr["Id_Fonte"] as decimal?) ?? 0,
                            Fonte = dr["Fonte"] != DBNull.Value ? dr["Fonte"].ToString() : null,
                            Autore = dr["Autore"] != DBNull.Value ? dr["Autore"].ToString() : null,
                            Pagina = (dr["Pagina"] as int?) ?? 0,
                            DataEmissione = dr["Data_Emissione"] != DBNull.Value ? DateTime.Parse(dr["Data_Emissione"].ToString()) : DateTime.MinValue,
                            DataTermine = dr["Data_Termine"] != DBNull.Value ? DateTime.Parse(dr["Data_Termine"].ToString()) : DateTime.MinValue,
                        },
                        Contesti = docConts,
                        Oggetti = docObjs
                    };

                    // ZoneCheck is set only when user zones were passed. The Zona_Utente column is
                    // compared as text, so any value whose text is not "0" makes the flag true.
                    // For example, 0 gives false, while 1 or 3 gives true.
                    if (uzone != null && uzone.Count != 0) outDoc.ZoneCheck = !dr["Zona_Utente"].ToString().Equals("0");
                    // CategoryCheck follows the same rule using Categoria_Utente, and it is read
                    // only when user categories were passed.
                    if (ucategorie != null && ucategorie.Count != 0) outDoc.CategoryCheck = !dr["Categoria_Utente"].ToString().Equals("0");

                    // Results keep the procedure's row order.
                    listDoc.Add(outDoc);
                }

                dr.Close();
            }
            catch (SqlException)
            {
                throw;
            }

            // Never null; an empty list when no row matches.
            return listDoc;
        }

        /// <summary>
        /// Metodo che carica un documento con i suoi relativi testi
        /// </summary>
        /// <param name="id">identificativo univoco del documento</param>
        /// <param name="idRelazione">tipo di relazione tra documento e oggetto legato ad esso</param>
        /// <returns>documento con i testi caricati</returns>
        public DocumentoText LoadWithText(decimal id, decimal idRelazione)
        {
            // Stays null when no row is returned, so callers must test for it.
            DocumentoText doc = null;
            try
            {
                //* Richiamata store procedure di cerca per un documento */
                SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_WithText_VIS", Db.getConnection());
                // The procedure takes the same two keys as Load; its row carries the Text,
                // Text_Codified and Code columns as well.
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = id;
                cmd.Parameters["@Id_Relazione"].Value = idRelazione;

                //* Leggi il risultato */
                using SqlDataReader dr = cmd.ExecuteReader();
                // Mapping matches Load, with only the first row read and the same null defaults,
                // plus a Text part. The Text part reuses the Id_Object column as its IdObject, so
                // the text and the linked object share one id.
                if (dr.Read())
                {
                    //* Ricavo contesti del documento */
                    List<DocumentoContesto> docConts = new List<DocumentoContesto>();
                    docConts.Add(new DocumentoContesto()
                    {
                        IdDocumento = id,
                        IdContesto = (dr["Id_Contesto"] as decimal?) ?? 0,
                        DataPubblicazioneInizio = dr["Data_Pubblicazione_Inizio"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Inizio"].ToString()) : DateTime.MinValue,
                        DataPubblicazioneFine = dr["Data_Pubblicazione_Fine"] != DBNull.Value ? DateTime.Parse(dr["Data_Pubblicazione_Fine"].ToString()) : DateTime.MinValue,
                        Importanza = dr["Importanza"] != DBNull.Value ? dr["Importanza"].ToString() : null,
                        Pubblicato = (dr["Pubblicato"] as bool?) ?? true
                    });

                    //* Ricavo oggetti legati a documento */
                    List<DocumentoObject> docObjs = new List<DocumentoObject>();

                    // As in Load, the object's document id and relation come from the arguments,
                    // not from the row.
                    docObjs.Add(new DocumentoObject()
                    {
                        IdObject = new Model.Domain.Objects.Object()
                        {
                            Id = (dr["Id_Object"] as decimal?) ?? 0,
                            Title = dr["Title"] != DBNull.Value ? dr["Title"].ToString() : null,
                            Abstract = dr["Abstract"] != DBNull.Value ? dr["Abstract"].ToString() : null,
                            DateCreated = dr["Date_Created"] != DBNull.Value ? DateTime.Parse(dr["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = dr["Date_Modified"] != DBNull.Value ? DateTime.Parse(dr["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = dr["Search_Keys"] != DBNull.Value ? dr["Search_Keys"].ToString() : null,
                            Type = (dr["Id_Type"] as decimal?) ?? 0
                        },
                        IdDocumento = id,
                        IdRelazione = idRelazione,
                        Importanza = dr["Importance"] != DBNull.Value ? dr["Importance"].ToString() : null
                    });

                    //* Ricavo Documento */
                    doc = new DocumentoText()
                    {
                        Id = (dr["Id"] as decimal?) ?? 0,
                        DataCreazione = dr["Data_Creazione"] != DBNull.Value ? DateTime.Parse(dr["Data_Creazione"].ToString()) : DateTime.MinValue,
                        DataModifica = dr["Data_Modifica"] != DBNull.Value ? DateTime.Parse(dr["Data_Modifica"].ToString()) : DateTime.MinValue,
                        IdStato = new DocumentoStato()
                        {
                            Id = (dr["Id_Stato"] as decimal?) ?? 0
                        },
                        IdTipologia = new DocumentoTipologia()
                        {
                            Id = (dr["Id_Tipologia"] as decimal?) ?? 0
                        },
                        IdResource = new Resource()
                        {
                            Id = (dr["Id_Resource"] as decimal?) ?? 0
                        },
                        Provenienza = new Provenienza()
                        {
                            IdDocumento = id,
                            IdFonte = (dr["Id_Fonte"] as decimal?) ?? 0,
                            Autore = dr["Autore"] != DBNull.Value ? dr["Autore"].ToString() : null,
                            Pagina = (dr["Pagina"] as int?) ?? 0,
                            DataEmissione = dr["Data_Emissione"] != DBNull.Value ? DateTime.Parse(dr["Data_Emissione"].ToString()) : DateTime.MinValue,
                            DataTermine = dr["Data_Termine"] != DBNull.Value ? DateTime.Parse(dr["Data_Termine"].ToString()) : DateTime.MinValue,
                        },
                        Contesti = docConts,
                        Oggetti = docObjs,
                        Text = new Model.Domain.Objects.Text()
                        {
                            IdObject = (dr["Id_Object"] as decimal?) ?? 0,
                            TextPlain = dr["Text"] != DBNull.Value ? dr["Text"].ToString() : null,
                            TextCodified = dr["Text_Codified"] != DBNull.Value ? dr["Text_Codified"].ToString() : null,
                            Code = dr["Code"] != DBNull.Value ? dr["Code"].ToString() : null
                        }
                    };
                }

                // Closes the reader before the connection can be used by another command.
                dr.Close();

            }
            catch (SqlException)
            {
                throw;
            }

            // Null when nothing matched; otherwise a DocumentoText whose Text is always non-null,
            // though its fields may be null.
            return doc;
        }

        /// <summary>
        /// Gestisce la scrittura di un documento con testi
        /// </summary>
        /// <param name="doc">documento con testi da scrivere</param>
        /// <returns>documento con testi salvato o aggiornato</returns>
        public DocumentoText SaveOrUpdateWithText(DocumentoText doc)
        {
            //* Inserisco documento.*/
            SqlCommand spDoc = new SqlCommand("SP_DOC_PressAndCo_REG", Db.getConnection(), Db.getTransaction());
            // Binds this command to the caller's open transaction, as in SaveOrUpdate.
            spDoc.Transaction = Db.getTransaction();
            spDoc.CommandType = CommandType.StoredProcedure;

            // The document half is the same nine-parameter call to the same procedure as in
            // SaveOrUpdate; only the second call differs.
            spDoc.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Stato", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Resource", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Id_Fonte", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Autore", SqlDbType.NVarChar);
            spDoc.Parameters.Add("@Pagina", SqlDbType.Decimal);
            spDoc.Parameters.Add("@Data_Emissione", SqlDbType.SmallDateTime);
            spDoc.Parameters.Add("@Data_Termine", SqlDbType.SmallDateTime);


            spDoc.Parameters["@Id_Documento"].Value = doc.Id;
            spDoc.Parameters["@Id_Stato"].Value = doc.IdStato.Id;
            spDoc.Parameters["@Id_Resource"].Value = doc.IdResource.Id;
            spDoc.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id;
            spDoc.Parameters["@Id_Fonte"].Value = doc.Provenienza.IdFonte;
            spDoc.Parameters["@Autore"].Value = doc.Provenienza.Autore;
            // Pagina goes through the shared converter helper, as in SaveOrUpdate.
            spDoc.Parameters["@Pagina"].Value = It.Garvanex.Helper.Dao.Sql.DbValueConverter.getDbValueFromInt(doc.Provenienza.Pagina);
            // MinValue dates are sent as NULL, as in SaveOrUpdate.
            spDoc.Parameters["@Data_Emissione"].Value = doc.Provenienza.DataEmissione.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataEmissione;
            spDoc.Parameters["@Data_Termine"].Value = doc.Provenienza.DataTermine.Equals(DateTime.MinValue) ? DBNull.Value : (object)doc.Provenienza.DataTermine;

            // The returned id replaces doc.Id and is passed to the text procedure below, so the
            // two calls must stay in this order.
            doc.Id = (decimal)spDoc.ExecuteScalar();

            //* Inserisco Oggetto Documento */
            Model.Domain.Objects.Object obj = doc.Oggetti[0].IdObject;
            // The text procedure receives the first linked object's fields plus the plain text,
            // codified text and code of doc.Text. It therefore needs both Oggetti[0] and doc.Text
            // to be non-null.
            SqlCommand spObj = new SqlCommand("SP_DOC_Documenti_X_Texts_REG", Db.getConnection(), Db.getTransaction());
            // This call shares the document call's transaction, so both writes commit or roll back
            // together.
            spObj.Transaction = Db.getTransaction();
            spObj.CommandType = CommandType.StoredProcedure;

            spObj.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            spObj.Parameters.Add("@Id_Object", SqlDbType.Decimal);
            spObj.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);
            spObj.Parameters.Add("@Importanza", SqlDbType.NVarChar);

            spObj.Parameters.Add("@Title", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Abstract", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Id_Type", SqlDbType.Decimal);
            spObj.Parameters.Add("@Search_Keys", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Text", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Text_Codified", SqlDbType.NVarChar);
            spObj.Parameters.Add("@Text_Code", SqlDbType.NVarChar);

            // This must follow the document call, since doc.Id now holds the id returned above.
            spObj.Parameters["@Id_Documento"].Value = doc.Id;
            spObj.Parameters["@Id_Object"].Value = obj.Id;
            spObj.Parameters["@Id_Relazione"].Value = doc.Oggetti[0].IdRelazione;
            spObj.Parameters["@Importanza"].Value = doc.Oggetti[0].Importanza;
            spObj.Parameters["@Abstract"].Value = obj.Abstract ?? (object)DBNull.Value;
            spObj.Parameters["@Title"].Value = obj.Title ?? (object)DBNull.Value;
            spObj.Parameters["@Id_Type"].Value = obj.Type;
            spObj.Parameters["@Search_Keys"].Value = obj.SearchKeys ?? (object)DBNull.Value;
            // Each null text part is sent as NULL, independently of the others.
            spObj.Parameters["@Text"].Value = doc.Text.TextPlain ?? (object)DBNull.Value;
            spObj.Parameters["@Text_Codified"].Value = doc.Text.TextCodified ?? (object)DBNull.Value;
            spObj.Parameters["@Text_Code"].Value = doc.Text.Code ?? (object)DBNull.Value;
            
            // The scalar result becomes the linked object's id on the caller's own instance.
            doc.Oggetti[0].IdObject.Id = (decimal)spObj.ExecuteScalar();

            // Returns the same instance that was passed in, not a copy.
            return doc;
        }


        /// <summary>
        /// Carica tutte le categorie associate ad un documento
        /// </summary>
        /// <param name="doc">Documento di riferimento</param>
        /// <param name="group">Gruppo di categorie</param>
        /// <returns>Ritorna una lista di DocCategoria associate al documento</returns>
        public List<DocCategoria> LoadCategoriesOfDocument(Documento doc, GruppoCategorie group)
        {
            // Returns one DocCategoria for each row, in row order; the list is empty when there
            // are no rows.
            List<DocCategoria> list = new List<DocCategoria>();
            try
            {
                //* Lettura da DB */
                SqlCommand cmd = new SqlCommand("SP_DOC_Categorie_X_Documento_LIST", Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;

                // Only doc.Id and group.Id are used, so doc and group must both be non-null.
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Gruppo", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = doc.Id;
                cmd.Parameters["@Id_Gruppo"].Value = group.Id;

                using SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // The Id column is converted to text and parsed back with decimal.Parse rather
                    // than cast directly.
                    decimal id = decimal.Parse(dr["Id"].ToString());
                    string denominazione = dr["Denominazione"].ToString();
                    string descrizione = dr["Descrizione"].ToString();
                    string codiceGerarchia = dr["Codice_Gerarchia"].ToString();
                    // A NULL parent becomes 0, so rows whose Id_Padre is NULL appear in the list
                    // with IdPadre 0.
                    decimal idFather = (dr["Id_Padre"] as decimal?) ?? 0;
                    // check is true for any value whose text is not "0". For example, 0 gives
                    // false and 1 gives true.
                    bool check = !(dr["check"].ToString().Equals("0"));

                    list.Add(new DocCategoria()
                    {
                        Id = id,
                        Denominazione = denominazione,
                        Descrizione = descrizione,
                        CodiceGerarchia = codiceGerarchia,
                        IdPadre = idFather,
                        Check = check
                    });
                }
                dr.Close();
            }
            catch (SqlException e)
            {
                // Rethrows the caught SqlException to the caller.
                throw e;
            }
            // The categories are returned in the order the procedure produced them.
            return list;
        }

        /// <summary>
        /// Salva le associazioni categoria - documento specificate
        /// </summary>
        /// <param name="listDocCat">Lista di categoria - documento</param>
        /// <returns>Ritorna la lista di categoria - documento salvata</returns>
        public List<DocumentoCategoria> SaveCategoriesOfDocument(List<DocumentoCategoria> listDocCat)
        {
            // One procedure call is made for each association, inside the caller's transaction,
            // which is passed through the constructor. The loop stops at the first failing call,
            // and earlier calls are left to the caller's commit or rollback. An empty list makes
            // no calls.
            foreach (DocumentoCategoria docCat in listDocCat)
            {
                //* Scrittura su DB */
                SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Categorie_REG", Db.getConnection(), Db.getTransaction());
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Categoria", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = docCat.IdDocumento;
                cmd.Parameters["@Id_Categoria"].Value = docCat.IdCategoria;

                // The affected-row count is not checked, so a call that changes nothing still
                // counts as success.
                cmd.ExecuteNonQuery();
            }
            // Returns the input list unchanged.
            return listDocCat;
        }
        /// <summary>
        /// Elimina/disassocia le categorie dal documento in input
        /// </summary>
        /// <param name="listDocCat">DOCUMENTO IN INPUT</param>
        public List<DocumentoCategoria> DelCategoriesOfDocument(List<DocumentoCategoria> listDocCat)
        {
            // Removes each document-category pair with one procedure call in the caller's
            // transaction. The loop stops at the first failing call, and an empty list makes no
            // calls.
            foreach (DocumentoCategoria docCat in listDocCat)
            {
                //* Cancellazione su DB */
                SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Categorie_DEL", Db.getConnection(), Db.getTransaction());
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Categoria", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = docCat.IdDocumento;
                cmd.Parameters["@Id_Categoria"].Value = docCat.IdCategoria;

                // The affected-row count is ignored here as well.
                cmd.ExecuteNonQuery();
            }
            // Returns the same list that was passed in.
            return listDocCat;
        }

        /// <summary>
        /// Carica le zone associate ad un documento
        /// </summary>
        /// <param name="doc">Documento di cui caricare le zone</param>
        /// <returns>Ritorna la lista delle zone</returns>
        public List<IdDenoDesc> LoadZonesOfDocument(Documento doc)
        {
            // Delegates to the inherited ListIdDenoDesc, passing the procedure name, the document
            // id converted to a string, and the parameter name that id is bound to.
            return ListIdDenoDesc("SP_DOC_Zone_Geografiche_X_Documenti_LIST", doc.Id.ToString(), "@Id_Documento");
        }

        /// <summary>
        /// Salva le zone del documento specificato
        /// </summary>
        /// <param name="docZon">Documento di cui salvare le zone</param>
        /// <returns>Ritorna la lista delle zone salvate</returns>
        public List<DocumentoZona> SaveZonesOfDocument(List<DocumentoZona> docZon)
        {
            // Writes one document-zone pair per call in the caller's transaction. The loop stops
            // at the first failure, and an empty list makes no calls.
            foreach (DocumentoZona dz in docZon)
            {
                //* Scrittura su DB */
                SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Zone_Geografiche_REG", Db.getConnection(), Db.getTransaction());
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Zona", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = dz.IdDocumento;
                cmd.Parameters["@Id_Zona"].Value = dz.IdZona;

                // The affected-row count is ignored.
                cmd.ExecuteNonQuery();
            }
            // Returns the input list unchanged.
            return docZon;
        }


        /// <summary>
        /// Elimina/disassocia le zone del documento specificato
        /// </summary>
        /// <param name="docZon">Documento in input</param>
        public List<DocumentoZona> DelZonesOfDocument(List<DocumentoZona> docZon)
        {
            // Removes one document-zone pair per call in the caller's transaction. The loop stops
            // at the first failure, and an empty list makes no calls.
            foreach (DocumentoZona dz in docZon)
            {
                //* Cancellazione su DB */
                SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Zone_Geografiche_DEL", Db.getConnection(), Db.getTransaction());
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Zona", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = dz.IdDocumento;
                cmd.Parameters["@Id_Zona"].Value = dz.IdZona;

                // The affected-row count is ignored.
                cmd.ExecuteNonQuery();
            }
            // Returns the same list that was passed in.
            return docZon;
        }
    } /* End Class PressAndCoDaoSp */
} /* End Namespace Intranet.Model.Domain.Dao.StoredProcedure.UnifiedView */
