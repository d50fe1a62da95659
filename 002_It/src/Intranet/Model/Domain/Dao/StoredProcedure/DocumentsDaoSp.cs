/*
 * Reads and writes documents and the rows tied to them through SQL Server stored procedures, using
 * the connection and transaction that the base class exposes as Db. The related rows are
 * publishing contexts, linked objects, URLs, file links, authors, categories, geographic zones and
 * the document source. Writes pass Db.getTransaction() when building the command, so they join
 * whatever transaction the caller holds. Reads use the connection alone and turn each
 * SqlDataReader row into a new object. Across the file, DateTime.MinValue stands for a NULL date
 * in both directions, and reads turn a NULL or non-decimal number into 0. Category, zone and
 * object writes are handed to PressAndCoDaoSp and ObjectsDaoSp, both built on the same Db.
 */
using System;
using System.Collections.Generic;
using It.Garvanex.Db.Model.Domain.Dao;
using System.Data.SqlClient;
using System.Data;
using Intranet.Model.View.Objects;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.ZoneGeografiche;
using Intranet.Model.View.PressAndCo;

namespace Intranet.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Implements IDocumentsDao with one stored procedure per operation. Each method builds its own
    /// SqlCommand, so no command or reader outlives a call and Db is the only state shared between
    /// calls.
    /// </summary>
    public class DocumentsDaoSp : BaseDaoSp, IDocumentsDao
    {
        /// <summary>
        /// Both constructors only hand the connection source to BaseDaoSp, which keeps it as Db
        /// either way.
        /// </summary>
        public DocumentsDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db)
            : base(db)
        {
        }

        public DocumentsDaoSp(IConnectionReaper db) 
            : base(db)
        {
        }

        #region IDocumentsDao Members

        /// <summary>
        /// Deletes by doc.Id only, inside the current transaction, and reads no other field of doc.
        /// Whether related rows are removed as well is up to the procedure.
        /// </summary>
        public void Delete(Documenti.Documento doc)
        {
            SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_DEL", Db.getConnection(), Db.getTransaction());
            cmd.Transaction = Db.getTransaction();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = doc.Id;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the register procedure once per context, in list order, within the current
        /// transaction. An empty list sends nothing and comes back empty. If one call throws, the
        /// loop stops and the earlier calls stay in that transaction for the caller to commit or
        /// roll back.
        /// </summary>
        public List<Documenti.DocumentoContesto> SaveContextsOfDocument(List<Documenti.DocumentoContesto> contDoc, Documenti.Documento doc)
        {
            SqlCommand cmd;
            foreach (Documenti.DocumentoContesto setting in contDoc)
            {
                cmd = new SqlCommand("SP_DOC_PressAndCo_X_Contesti_REG", Db.getConnection(), Db.getTransaction());
                cmd.Transaction = Db.getTransaction();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Contesto", SqlDbType.Decimal);
                cmd.Parameters.Add("@Data_Pubblicazione_Inizio", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@Data_Pubblicazione_Fine", SqlDbType.SmallDateTime);
                cmd.Parameters.Add("@Pubblicato", SqlDbType.NVarChar);
                cmd.Parameters["@Id_Documento"].Value = setting.IdDocumento;
                // The type id comes from doc for every row, while the document id comes from each
                // setting itself.
                cmd.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id;
                cmd.Parameters["@Id_Contesto"].Value = setting.IdContesto;
                // DateTime.MinValue means no date and is sent as NULL. LoadContextsOfDocument maps
                // NULL back to MinValue, so a loaded context keeps its missing dates when saved
                // again. Any other date has to fit SQL Server's smalldatetime range.
                cmd.Parameters["@Data_Pubblicazione_Inizio"].Value = setting.DataPubblicazioneInizio.Equals(DateTime.MinValue) ? DBNull.Value : (object)setting.DataPubblicazioneInizio;
                cmd.Parameters["@Data_Pubblicazione_Fine"].Value = setting.DataPubblicazioneFine.Equals(DateTime.MinValue) ? DBNull.Value : (object)setting.DataPubblicazioneFine;
                cmd.Parameters["@Pubblicato"].Value = setting.Pubblicato;
                cmd.ExecuteNonQuery();
            }
            // Returns the same list instance that was passed in; nothing in it is changed by the
            // procedure calls.
            return contDoc;
        }

        public List<Documenti.DocumentoObject> LoadObjectsInDocument(Documenti.Documento doc)
        {
            List<Documenti.DocumentoObject> docObj = new List<Documenti.DocumentoObject>();
            try
            {
                string query = @"SP_DOC_Documenti_X_Object_LIST";
                // Unlike the writes, the reads build the command on the connection alone and pass
                // no transaction.
                SqlCommand cmd = new SqlCommand(query, Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = doc.Id;
                cmd.Parameters["@Id_Relazione"].Value = DBNull.Value;

                using SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The pattern as decimal? ?? 0 yields 0 both for NULL and for a value that is
                    // not boxed as a decimal, so an int column would also read as 0. Dates are
                    // turned into text and parsed back with DateTime.Parse, which goes through the
                    // current culture's format. NULL text columns stay null here.
                    docObj.Add(new Documenti.DocumentoObject()
                    {
                        IdDocumento = doc.Id,
                        IdObject = new Objects.Object()
                        {
                            Id = reader["Id"] as decimal? ?? 0,
                            Title = reader["Title"] != DBNull.Value ? reader["Title"].ToString() : null,
                            Abstract = reader["Abstract"] != DBNull.Value ? reader["Abstract"].ToString() : null,
                            DateCreated = reader["Date_Created"] != DBNull.Value ? DateTime.Parse(reader["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = reader["Date_Modified"] != DBNull.Value ? DateTime.Parse(reader["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = reader["Search_Keys"] != DBNull.Value ? reader["Search_Keys"].ToString() : null,
                            Type = reader["Id_Type"] as decimal? ?? 0
                        },
                        IdRelazione = reader["Id_Relazione"] as decimal? ?? 0,
                        Importanza = reader["Importanza"] != DBNull.Value ? reader["Importanza"].ToString() : null
                    });
                }
                // Closes the reader before returning. The using declaration disposes it again when
                // the try block ends, which has no further effect on a closed reader.
                reader.Close();
            }
            catch (SqlException)
            {
                // The SqlException is rethrown as is, with its stack trace. Any other exception
                // passes out of the method unchanged as well.
                throw;
            }
            return docObj;
        }

        /// <summary>
        /// Works like the one-argument overload, but uses a different procedure and narrows the
        /// result by a set of relation ids sent as one comma-separated string.
        /// </summary>
        public List<Documenti.DocumentoObject> LoadObjectsInDocument(Documenti.Documento doc, List<Documenti.DocumentoObject> relations)
        {
            List<Documenti.DocumentoObject> docObj = new List<Documenti.DocumentoObject>();
            try
            {
                string query = @"SP_DOC_Documenti_X_Object_By_Relation_LIST";
                SqlCommand cmd = new SqlCommand(query, Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Relazioni", SqlDbType.NVarChar);

                cmd.Parameters["@Id_Documento"].Value = doc.Id;
                // A null or empty list sends NULL rather than an empty string, and the procedure
                // decides what NULL means.
                if (relations != null && relations.Count > 0)
                {
                    string rel = "";
                    foreach (Documenti.DocumentoObject relation in relations)
                    {
                        // Builds the list without a trailing comma: relations with IdRelazione 3,
                        // 7 and 3 give "3,7,3". Duplicates are kept, and each id is formatted with
                        // decimal.ToString.
                        if (rel.Equals(""))
                            rel = relation.IdRelazione.ToString();
                        else
                            rel = rel + "," + relation.IdRelazione.ToString();
                    }
                    cmd.Parameters["@Relazioni"].Value = rel;
                }
                else
                    cmd.Parameters["@Relazioni"].Value = DBNull.Value;

                using SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Rows are mapped exactly as in the one-argument overload, with IdRelazione
                    // read from each row.
                    docObj.Add(new Documenti.DocumentoObject()
                    {
                        IdDocumento = doc.Id,
                        IdObject = new Objects.Object()
                        {
                            Id = reader["Id"] as decimal? ?? 0,
                            Title = reader["Title"] != DBNull.Value ? reader["Title"].ToString() : null,
                            Abstract = reader["Abstract"] != DBNull.Value ? reader["Abstract"].ToString() : null,
                            DateCreated = reader["Date_Created"] != DBNull.Value ? DateTime.Parse(reader["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = reader["Date_Modified"] != DBNull.Value ? DateTime.Parse(reader["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = reader["Search_Keys"] != DBNull.Value ? reader["Search_Keys"].ToString() : null,
                            Type = reader["Id_Type"] as decimal? ?? 0
                        },
                        IdRelazione = reader["Id_Relazione"] as decimal? ?? 0,
                        Importanza = reader["Importanza"] != DBNull.Value ? reader["Importanza"].ToString() : null
                    });
                }
                reader.Close();
            }
            catch (SqlException)
            {
                throw;
            }
            return docObj;
        }

        /// <summary>
        /// Loads the URL objects of the document. A relazioneObjDoc of 0 is sent as NULL; any other
        /// value is passed to the procedure as the relation id.
        /// </summary>
        public List<Documenti.DocumentoObject> LoadObjectsInDocumentWithLinks(Documenti.Documento doc, decimal relazioneObjDoc)
        {
            List<Documenti.DocumentoObject> docObj = new List<Documenti.DocumentoObject>();
            try
            {
                string query = @"SP_DOC_Documenti_X_URLs_LIST";
                SqlCommand cmd = new SqlCommand(query, Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = doc.Id;
                // The cast to object is needed so that both branches of the conditional share one
                // type, DBNull or boxed decimal.
                cmd.Parameters["@Id_Relazione"].Value = (relazioneObjDoc == 0 ? (object)DBNull.Value : relazioneObjDoc);

                using SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Here the object id comes from Id_Object and is copied into Link.IdObject,
                    // and Type is always 0. IdRelazione is the argument rather than a column, so a
                    // call with 0 gives every item IdRelazione 0.
                    docObj.Add(new Documenti.DocumentoObject()
                    {
                        IdDocumento = doc.Id,
                        IdObject = new ObjectUrl()
                        {
                            Id = reader["Id_Object"] as decimal? ?? 0,
                            Title = reader["Title"] != DBNull.Value ? reader["Title"].ToString() : null,
                            Abstract = reader["Abstract"] != DBNull.Value ? reader["Abstract"].ToString() : null,
                            DateCreated = reader["Date_Created"] != DBNull.Value ? DateTime.Parse(reader["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = reader["Date_Modified"] != DBNull.Value ? DateTime.Parse(reader["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = reader["Search_Keys"] != DBNull.Value ? reader["Search_Keys"].ToString() : null,
                            Type = 0,
                            Link = new Url { 
                                IdObject = reader["Id_Object"] as decimal? ?? 0,
                                Scheme = reader["Scheme"] != DBNull.Value ? reader["Scheme"].ToString() : null,
                                SchemePart = reader["Scheme_specific_part"] != DBNull.Value ? reader["Scheme_specific_part"].ToString() : null,
                                Address = reader["URL"] != DBNull.Value ? reader["URL"].ToString() : null
                            }
                        },
                        IdRelazione = relazioneObjDoc,
                        Importanza = reader["Importanza"] != DBNull.Value ? reader["Importanza"].ToString() : null
                    });
                }
                reader.Close();
            }
            catch (SqlException)
            {
                throw;
            }
            return docObj;
        }

        /// <summary>
        /// Has the same shape as LoadObjectsInDocumentWithLinks, but reads file objects and fills a
        /// FileLink from the file columns.
        /// </summary>
        public List<Documenti.DocumentoObject> LoadObjectsInDocumentWithFileLink(Documenti.Documento doc, decimal relazioneObjDoc)
        {
            List<Documenti.DocumentoObject> docObj = new List<Documenti.DocumentoObject>();
            try
            {
                string query = @"SP_DOC_Documenti_X_Files_LIST";
                SqlCommand cmd = new SqlCommand(query, Db.getConnection());
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
                cmd.Parameters.Add("@Id_Relazione", SqlDbType.Decimal);

                cmd.Parameters["@Id_Documento"].Value = doc.Id;
                cmd.Parameters["@Id_Relazione"].Value = (relazioneObjDoc == 0 ? (object)DBNull.Value : relazioneObjDoc);

                using SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Bytes reads as 0 when the column is NULL or not a decimal. As for URLs, Type
                    // is 0 and IdRelazione is the argument.
                    docObj.Add(new Documenti.DocumentoObject()
                    {
                        IdDocumento = doc.Id,
                        IdObject = new ObjectFileLink()
                        {
                            Id = reader["Id_Object"] as decimal? ?? 0,
                            Title = reader["Title"] != DBNull.Value ? reader["Title"].ToString() : null,
                            Abstract = reader["Abstract"] != DBNull.Value ? reader["Abstract"].ToString() : null,
                            DateCreated = reader["Date_Created"] != DBNull.Value ? DateTime.Parse(reader["Date_Created"].ToString()) : DateTime.MinValue,
                            DateModified = reader["Date_Modified"] != DBNull.Value ? DateTime.Parse(reader["Date_Modified"].ToString()) : DateTime.MinValue,
                            SearchKeys = reader["Search_Keys"] != DBNull.Value ? reader["Search_Keys"].ToString() : null,
                            Type = 0,
                            File = new FileLink
                            {
                                Name = reader["Filename"] != DBNull.Value ? reader["Filename"].ToString() : null,
                                Bytes = reader["Bytes"] as decimal? ?? 0,
                                Extension = reader["Extension"] != DBNull.Value ? reader["Extension"].ToString() : null,
                                ExtensionLabel = reader["Extension_Label"] != DBNull.Value ? reader["Extension_Label"].ToString() : null
                            }
                        },
                        IdRelazione = relazioneObjDoc,
                        Importanza = reader["Importanza"] != DBNull.Value ? reader["Importanza"].ToString() : null
                    });
                }
                reader.Close();
            }
            catch (SqlException)
            {
                throw;
            }
            return docObj;
        }

        /// <summary>
        /// Registers one author row within the current transaction and returns the same object
        /// unchanged. The command gets its transaction from the constructor only.
        /// </summary>
        public Documenti.DocumentoAutore SaveDocumentAuthor(Documenti.DocumentoAutore da)
        {
            SqlCommand cmd;
            cmd = new SqlCommand("SP_DOC_Documenti_X_Autori_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters.Add("@CF_Autore", SqlDbType.NVarChar);
            // A null author code is sent as NULL. Whether that is accepted is up to the procedure.
            cmd.Parameters["@Id_Documento"].Value = da.IdDocumento;
            cmd.Parameters["@CF_Autore"].Value = da.CfAutore ?? (object)DBNull.Value;
            cmd.ExecuteNonQuery();
            return da;
        }

        /// <summary>
        /// Reads the categories linked to the document. Each comes back with Check set to false,
        /// and any selection is left for the caller to mark.
        /// </summary>
        public List<DocCategoria> LoadCategoriesOfDocument(Documenti.Documento doc)
        {
            List<DocCategoria> cats = new List<DocCategoria>();
            SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Categorie_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = doc.Id;
            using SqlDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                // decimal.Parse needs Id_Categoria to be non-null, because DBNull turns into an
                // empty string and would throw a FormatException. The three text columns, by
                // contrast, become empty strings rather than null when they are NULL.
                decimal id = decimal.Parse(reader["Id_Categoria"].ToString());
                string nome = reader["Categoria_Denominazione"].ToString();
                string desc = reader["Categoria_Descrizione"].ToString();
                string codRif = reader["Categoria_Codice_Gerarchia"].ToString();
                // A NULL parent, or one not boxed as a decimal, gives IdPadre 0.
                decimal id_padre = reader["Categoria_Id_Padre"] as decimal? ?? 0;
                cats.Add(new DocCategoria { Id = id, Denominazione = nome, Descrizione = desc, CodiceGerarchia = codRif, IdPadre = id_padre, Check = false });
            }
            reader.Close();
            return cats;
        }

        /// <summary>
        /// Follows the category pattern: Id is parsed from text and must not be NULL, and a NULL
        /// name or description becomes an empty string.
        /// </summary>
        public List<ZonaGeografica> LoadZonesOfDocument(Documenti.Documento doc)
        {
            List<ZonaGeografica> zones = new List<ZonaGeografica>();
            SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Zone_Geografiche_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = doc.Id;
            using SqlDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                decimal id = decimal.Parse(reader["Id"].ToString());
                string nome = reader["Denominazione"].ToString();
                string desc = reader["Descrizione"].ToString();
                zones.Add(new ZonaGeografica { Id = id, Denominazione = nome, Descrizione = desc });
            }
            reader.Close();
            return zones;
        }

        /// <summary>
        /// Loads the document row with its source; contexts and objects come from their own loads.
        /// Returns null when no row is found.
        /// </summary>
        public Documenti.Documento Load(decimal id)
        {
            Documenti.Documento doc = null;
            SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = id;
            using SqlDataReader reader = cmd.ExecuteReader();
            // Only the first row is used; any further rows are ignored. The row must also hold the
            // source columns, because ReadSource reads them from this same reader.
            if (reader.Read())
            {
                // Stato, Tipologia and Resource are filled with their ids only, and NULL ids
                // become 0. The source is tagged with the requested id, not with the Id column.
                doc = new Documenti.Documento()
                {
                    Id = reader["Id"] as decimal? ?? 0,
                    DataCreazione = reader["Data_Creazione"] != DBNull.Value ? DateTime.Parse(reader["Data_Creazione"].ToString()) : DateTime.MinValue,
                    DataModifica = reader["Data_Modifica"] != DBNull.Value ? DateTime.Parse(reader["Data_Modifica"].ToString()) : DateTime.MinValue,
                    IdStato = new Documenti.DocumentoStato() { Id = reader["Id_Stato"] as decimal? ?? 0 },
                    IdTipologia = new Documenti.DocumentoTipologia() { Id = reader["Id_Tipologia"] as decimal? ?? 0 },
                    IdResource = new Auth.Resource() { Id = reader["Id_Resource"] as decimal? ?? 0 },
                    Provenienza = ReadSource(reader, id)
                };
            }
            reader.Close();
            return doc;
        }

        /// <summary>
        /// Registers the document (insert when Id is 0, else update) with its source, inside the
        /// current transaction, and returns it with the id the procedure gives back.
        /// </summary>
        public Documenti.Documento Save(Documenti.Documento doc)
        {
            // Document fields and source fields go to a single procedure call, so they are written
            // together in the current transaction. doc.IdStato, doc.IdResource, doc.IdTipologia
            // and doc.Provenienza must be non-null, or building the parameters throws a
            // NullReferenceException.
            SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Stato", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@Id_Tipologia", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = doc.Id;
            cmd.Parameters["@Id_Stato"].Value = doc.IdStato.Id;
            cmd.Parameters["@Id_Resource"].Value = doc.IdResource.Id;
            cmd.Parameters["@Id_Tipologia"].Value = doc.IdTipologia.Id;
            AddSourceParameters(cmd, doc.Provenienza);
            // ExecuteScalar returns the first column of the first row, which is unboxed straight
            // to decimal. The procedure must return a decimal there; otherwise the cast throws
            // before the assignment and doc.Id keeps its old value.
            doc.Id = (decimal)cmd.ExecuteScalar();
            return doc;
        }

        /// <summary>
        /// Reads the source of the document; null when the document does not exist.
        /// </summary>
        public Provenienza LoadDocumentSource(Documenti.Documento doc)
        {
            Provenienza src = null;
            SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Fonti_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = doc.Id;
            using SqlDataReader reader = cmd.ExecuteReader();
            // ReadSource maps this single row; a second row would be ignored.
            if (reader.Read())
                src = ReadSource(reader, doc.Id);
            reader.Close();
            return src;
        }

        /// <summary>
        /// Writes the source of the document docSrc.IdDocumento inside the current transaction.
        /// </summary>
        public Provenienza SaveDocumentSource(Provenienza docSrc)
        {
            // The document id is added here and the source fields by AddSourceParameters, the same
            // set Save sends. Both procedures therefore receive the source in one form.
            SqlCommand cmd = new SqlCommand("SP_DOC_Documenti_X_Fonti_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = docSrc.IdDocumento;
            AddSourceParameters(cmd, docSrc);
            cmd.ExecuteNonQuery();
            return docSrc;
        }

        /// <summary>
        /// Lists the publishing contexts of the document, as SaveContextsOfDocument writes them.
        /// </summary>
        public List<Documenti.DocumentoContesto> LoadContextsOfDocument(Documenti.Documento doc)
        {
            List<Documenti.DocumentoContesto> conts = new List<Documenti.DocumentoContesto>();
            SqlCommand cmd = new SqlCommand("SP_DOC_PressAndCo_X_Contesti_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id_Documento", SqlDbType.Decimal);
            cmd.Parameters["@Id_Documento"].Value = doc.Id;
            using SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // Dates map NULL to DateTime.MinValue, matching what SaveContextsOfDocument sends
                // as NULL. Pubblicato falls back to true when it is NULL or not boxed as a bool,
                // and Importanza stays null when NULL.
                conts.Add(new Documenti.DocumentoContesto()
                {
                    IdDocumento = doc.Id,
                    IdContesto = reader["Id_Contesto"] as decimal? ?? 0,
                    DataPubblicazioneInizio = reader["Data_Pubblicazione_Inizio"] != DBNull.Value ? DateTime.Parse(reader["Data_Pubblicazione_Inizio"].ToString()) : DateTime.MinValue,
                    DataPubblicazioneFine = reader["Data_Pubblicazione_Fine"] != DBNull.Value ? DateTime.Parse(reader["Data_Pubblicazione_Fine"].ToString()) : DateTime.MinValue,
                    Importanza = reader["Importanza"] != DBNull.Value ? reader["Importanza"].ToString() : null,
                    Pubblicato = reader["Pubblicato"] as bool? ?? true
                });
            }
            reader.Close();
            return conts;
        }

        /// <summary>
        /// Each call makes a fresh PressAndCoDaoSp around the same Db and returns its result list
        /// as is.
        /// </summary>
        public List<Documenti.DocumentoCategoria> SaveCategoriesOfDocument(List<Documenti.DocumentoCategoria> docCat)
        {
            return new UnifiedView.PressAndCoDaoSp(Db).SaveCategoriesOfDocument(docCat);
        }

        public List<Documenti.DocumentoCategoria> DelCategoriesOfDocument(List<Documenti.DocumentoCategoria> docCat)
        {
            return new UnifiedView.PressAndCoDaoSp(Db).DelCategoriesOfDocument(docCat);
        }

        /// <summary>
        /// Zones are delegated the same way as categories, for both save and delete.
        /// </summary>
        public List<Documenti.DocumentoZona> SaveZonesOfDocument(List<Documenti.DocumentoZona> docZon)
        {
            return new UnifiedView.PressAndCoDaoSp(Db).SaveZonesOfDocument(docZon);
        }

        public List<Documenti.DocumentoZona> DelZonesOfDocument(List<Documenti.DocumentoZona> docZon)
        {
            return new UnifiedView.PressAndCoDaoSp(Db).DelZonesOfDocument(docZon);
        }

        /// <summary>
        /// Saves each object and its link to the document; each object gets the id the procedure
        /// gives back.
        /// </summary>
        public List<Documenti.DocumentoObject> SaveObjectsInDocument(List<Documenti.DocumentoObject> docObj)
        {
            // ObjectsDaoSp shares Db, so every object save goes through the same connection and
            // transaction holder. Objects are saved in list order, and a failure stops the loop
            // with the earlier saves left in the transaction.
            ObjectsDaoSp objects = new ObjectsDaoSp(Db);
            foreach (Documenti.DocumentoObject dObj in docObj)
                objects.Save(dObj);
            return docObj;
        }

        /// <summary>
        /// Adds the five source parameters shared by Save and SaveDocumentSource, so src must not
        /// be null. A null Autore and MinValue dates become DBNull, mirroring how ReadSource maps
        /// them back.
        /// </summary>
        private static void AddSourceParameters(SqlCommand cmd, Provenienza src)
        {
            cmd.Parameters.Add("@Id_Fonte", SqlDbType.Decimal);
            cmd.Parameters.Add("@Autore", SqlDbType.NVarChar);
            cmd.Parameters.Add("@Pagina", SqlDbType.Decimal);
            cmd.Parameters.Add("@Data_Emissione", SqlDbType.SmallDateTime);
            cmd.Parameters.Add("@Data_Termine", SqlDbType.SmallDateTime);
            cmd.Parameters["@Id_Fonte"].Value = src.IdFonte;
            cmd.Parameters["@Autore"].Value = src.Autore ?? (object)DBNull.Value;
            // Pagina goes through the shared DbValueConverter helper instead of being assigned
            // directly like the other fields.
            cmd.Parameters["@Pagina"].Value = It.Garvanex.Helper.Dao.Sql.DbValueConverter.getDbValueFromInt(src.Pagina);
            cmd.Parameters["@Data_Emissione"].Value = src.DataEmissione.Equals(DateTime.MinValue) ? DBNull.Value : (object)src.DataEmissione;
            cmd.Parameters["@Data_Termine"].Value = src.DataTermine.Equals(DateTime.MinValue) ? DBNull.Value : (object)src.DataTermine;
        }

        /// <summary>
        /// Builds a source from the current row of any reader that has the source columns, and is
        /// used by Load and LoadDocumentSource. idDocumento comes from the caller, not from the
        /// row, so the reader does not need to return the document id.
        /// </summary>
        private static Provenienza ReadSource(SqlDataReader reader, decimal idDocumento)
        {
            // Pagina is parsed from its text as an int, and NULL gives 0. NULL dates give
            // DateTime.MinValue, and a NULL author stays null.
            return new Provenienza()
            {
                IdDocumento = idDocumento,
                IdFonte = reader["Id_Fonte"] as decimal? ?? 0,
                Autore = reader["Autore"] != DBNull.Value ? reader["Autore"].ToString() : null,
                Pagina = reader["Pagina"] != DBNull.Value ? int.Parse(reader["Pagina"].ToString()) : 0,
                DataEmissione = reader["Data_Emissione"] != DBNull.Value ? DateTime.Parse(reader["Data_Emissione"].ToString()) : DateTime.MinValue,
                DataTermine = reader["Data_Termine"] != DBNull.Value ? DateTime.Parse(reader["Data_Termine"].ToString()) : DateTime.MinValue
            };
        }

        #endregion
    }
}
