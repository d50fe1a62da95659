/*
 * Reads and writes transparency obligations and their per-resource settings, with each public data
 * method calling one SQL Server stored procedure. Each query builds a SqlCommand on the connection
 * from Db and binds parameters through DbValueConverter. It then streams rows through a reader and
 * turns each row into a domain object with one of four private compile helpers. Writes run on the
 * same connection inside the transaction from Db, and the two save methods copy the id from an
 * input/output parameter back into the object they were given. The class holds no fields of its
 * own, so the only state shared between calls is what Db returns.
 */
using System;
using System.Collections.Generic;


using System.Data.SqlClient;

using System.Data;

using It.Garvanex.Helper.Dao.Sql;

using It.Garvanex.Db.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;
using Intranet.Model.Domain.Auth;

using System.Data.Common;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure.Adm
{    
    /// <summary>
    /// Implements the obligation DAO interface on top of BaseDaoSp, whose Db member supplies the
    /// connection for every command and the transaction for writes.
    /// </summary>
    public class AdmTrnRequirementDaoSp : BaseDaoSp,Db.Documentale.Model.Domain.Dao.Adm.IAdmTrnRequirementDao
        
    {
            #region "Constructor"
            /// <summary>
            /// Takes a connection manager typed to SqlConnection and SqlTransaction and only
            /// forwards it to the base constructor; every method later asks it for the connection.
            /// </summary>
            public AdmTrnRequirementDaoSp(It.Garvanex.Db.Model.Domain.Dao.IConnectionManager<System.Data.SqlClient.SqlConnection,SqlTransaction> db) : base(db) { }
            /// <summary>
            /// Takes an IConnectionReaper instead and also only forwards it to the base, so what
            /// getConnection and getTransaction return depends on the base class.
            /// </summary>
            public AdmTrnRequirementDaoSp(It.Garvanex.Db.Model.Domain.Dao.IConnectionReaper db) : base(db) { }
            #endregion
          
            // SP_AT_Obblighi_getAmbitoGARVANEX_LIST
            public List<string> ListAmbitoGARVANEX()
            {
        
                // The list starts empty, so a procedure that yields no rows gives back an empty
                // list, never null.
                List<string> list = new List<string>();
            
            
            
                // The command is not given a transaction. SqlClient throws if a command runs on a
                // connection with a pending local transaction without being enlisted in it, so
                // call this read outside any open write transaction on that connection.
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_getAmbitoGARVANEX_LIST", Db.getConnection());
                // No parameters are added, so the procedure must not declare any required ones.
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
            

                // The reader is opened on the shared connection. It must be closed before another
                // command runs there, because the connection does not enable multiple active result
                // sets.
                using SqlDataReader reader = cmd.ExecuteReader();

                // The list keeps the rows in the order the procedure returns them, and duplicates
                // are not removed.
                while (reader.Read())
                {
                    // One string per row, taken from the Ambito_GARVANEX column. A row may hold
                    // whatever the converter returns for a database null.
                    list.Add(DbValueConverter.getDbValueToString(reader, "Ambito_GARVANEX"));
                }

                // The using declaration still closes the reader if Read or the converter throws;
                // this explicit Close covers the normal path, and closing an already closed reader
                // again on dispose does no harm.
                reader.Close();

            

                return list;
            
            }
            

            
            // SP_AT_Obblighi_getCodiceNotUsed_LIST
            public List<string> ListCodiceNotUsed(Resource res)
            {
        
                List<string> list = new List<string>();
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_getCodiceNotUsed_LIST", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                // Resource ids travel as Decimal, the same type used for every id parameter and
                // every id read back in this class.
                cmd.Parameters.Add("@resource", SqlDbType.Decimal);
                
                                            
                // res must not be null, since its Id is read directly; a null Id still reaches the
                // converter, and the procedure decides what an unset resource means.
                cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(res.Id);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                // Each row contributes its Codice column, and the procedure alone decides which
                // codes count as not used for the resource.
                while (reader.Read())
                {
                    list.Add(DbValueConverter.getDbValueToString(reader, "Codice"));
                }

                reader.Close();

            

                return list;
            
            }
            
            // SP_AT_Obblighi_Find_LIST
            public List<Requirement> Find(Requirement pivot)
            {
        
                List<Requirement> list = new List<Requirement>();
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_Find_LIST", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                // Parameters are declared first and given values afterwards; only their names must
                // match the procedure's, since SqlClient binds stored procedure parameters by name
                // and not by position.
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                // NVarChar parameters are added without a size, so SqlClient sizes each one from
                // the value it holds at execution.
                cmd.Parameters.Add("@ambitocsc", SqlDbType.NVarChar);
            
                // Bit carries the nullable Disabilitato flag, giving the filter three inputs:
                // true, false or unset.
                cmd.Parameters.Add("@disabled", SqlDbType.Bit);
            
                            
                // Only Codice, AmbitoGARVANEX and Disabilitato are taken from the pivot; any other
                // field set on it has no effect on the search.
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Codice);
                            
                                            
                // The @ambitocsc parameter is bound to AmbitoGARVANEX; the saves use the same
                // pairing.
                cmd.Parameters["@ambitocsc"].Value =  DbValueConverter.getDbValueFromString(pivot.AmbitoGARVANEX);
                            
                                            
                // How an unset flag filters, for example whether it matches both enabled and
                // disabled rows, is decided inside the procedure.
                cmd.Parameters["@disabled"].Value = DbValueConverter.getDbValueFromBooleanNullable(pivot.Disabilitato);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // CompileRequirement reads every obligation column by name, so the procedure
                    // must return all of them.
                    Requirement p = CompileRequirement(reader);
                    list.Add(p);
                }

                reader.Close();

            

                return list;
            
            }
            
            // SP_AT_Obblighi_Storico_LIST
            public List<RequirementHistory> FindInHistory(RequirementHistory pivot)
            {
        
                List<RequirementHistory> list = new List<RequirementHistory>();
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_Storico_LIST", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                            
                // Only Codice filters the history, and any other field on the pivot is ignored.
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Codice);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // CompileRequirementHistory reads the Timestamp column into Inserimento and
                    // does not read Disabilitato, so this result set needs Timestamp on top of the
                    // obligation columns.
                    RequirementHistory p = CompileRequirementHistory(reader);
                    list.Add(p);
                }

                reader.Close();

            

                return list;
            
            }
            

            
            // SP_AT_Obblighi_VIS
            // Ritorna NULL se non trovato
            public Requirement GetByCode(Requirement pivot)
            {
        
                 // The lookup starts as null, so a code with no row comes back as null rather than
                 // an empty object.
                 Requirement req = null;
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_VIS", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                cmd.Parameters.Add("@Codice", SqlDbType.NVarChar);
            
                            
                // Only pivot.Codice is sent; an Id on the pivot plays no part in this lookup.
                cmd.Parameters["@Codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Codice);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                // Only the first row is used, and null is returned when there are none.
                if (reader.Read())
                    req = CompileRequirement(reader);
                    
                // If the procedure returns several rows for one code, the rows after the first are
                // dropped unread when the reader closes.
                reader.Close();

            

                return req;
            
            }
            

            

            
            // SP_AT_Obblighi_FullWithHistory_REG
            public Requirement Save(Requirement pr)
            {
            
            
                // The command is enlisted in the transaction from Db, so this write commits or
                // rolls back with the caller's other work; this method neither commits nor rolls
                // back.
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_FullWithHistory_REG", Db.getConnection(),Db.getTransaction());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
          
                // @id is both sent and returned. The current Id goes in, and after execution the
                // value the procedure leaves in it is copied into pr.Id, so a pr sent with no Id
                // comes back holding whatever id the procedure wrote.
                SqlParameter pIdOut = cmd.Parameters.Add("@id", SqlDbType.Decimal);
                // Without InputOutput the parameter would be input only, its Value would not be
                // refreshed after execution, and the read after ExecuteNonQuery would just return
                // what was sent.
                pIdOut.Direction = ParameterDirection.InputOutput;
            
                // Each obligation field has its own parameter. A new Requirement field must be
                // added here, in the bindings below, in CompileRequirement and in the procedure,
                // or it will not be saved and read back.
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@disabilitato", SqlDbType.Bit);
            
                cmd.Parameters.Add("@pubblica", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@interna", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@garvanex", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@civit", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@allegato10", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@noteconfigurazione", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@notecontenuti", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@guida", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@descrizionecivit", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@riferimentinormativi", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@riferimentinormativihtml", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@aggiornamento", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@ambitocivit", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@ambitocsc", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@contenutodefault", SqlDbType.NVarChar);
            
                            
                // This method does not branch on the Id; any difference between saving a record
                // with an Id and one without is left to the procedure.
                cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Id);
                            
                            
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pr.Codice);
                            
                            
                cmd.Parameters["@disabilitato"].Value = DbValueConverter.getDbValueFromBooleanNullable(pr.Disabilitato);
                            
                            
                // Parameter names are short forms of the properties: @pubblica holds
                // DenominazionePubblica, @interna DenominazioneInterna, @garvanex
                // DenominazioneGARVANEX, and so on down to @contenutodefault for ContenutoDefault.
                cmd.Parameters["@pubblica"].Value =  DbValueConverter.getDbValueFromString(pr.DenominazionePubblica);
                            
                            
                cmd.Parameters["@interna"].Value =  DbValueConverter.getDbValueFromString(pr.DenominazioneInterna);
                            
                            
                cmd.Parameters["@garvanex"].Value =  DbValueConverter.getDbValueFromString(pr.DenominazioneGARVANEX);
                            
                            
                cmd.Parameters["@civit"].Value =  DbValueConverter.getDbValueFromString(pr.DenominazioneCIVIT);
                            
                            
                cmd.Parameters["@allegato10"].Value =  DbValueConverter.getDbValueFromString(pr.DenominazioneAllegato10);
                            
                            
                cmd.Parameters["@noteconfigurazione"].Value =  DbValueConverter.getDbValueFromString(pr.NoteConfigurazione);
                            
                            
                cmd.Parameters["@notecontenuti"].Value =  DbValueConverter.getDbValueFromString(pr.NoteContenuti);
                            
                            
                cmd.Parameters["@guida"].Value =  DbValueConverter.getDbValueFromString(pr.Guida);
                            
                            
                cmd.Parameters["@descrizionecivit"].Value =  DbValueConverter.getDbValueFromString(pr.DescrizioneCIVIT);
                            
                            
                cmd.Parameters["@riferimentinormativi"].Value =  DbValueConverter.getDbValueFromString(pr.RiferimentiNormativi);
                            
                            
                cmd.Parameters["@riferimentinormativihtml"].Value =  DbValueConverter.getDbValueFromString(pr.RiferimentiNormativiHTML);
                            
                            
                cmd.Parameters["@aggiornamento"].Value =  DbValueConverter.getDbValueFromString(pr.Aggiornamento);
                            
                            
                cmd.Parameters["@ambitocivit"].Value =  DbValueConverter.getDbValueFromString(pr.AmbitoCIVIT);
                            
                            
                cmd.Parameters["@ambitocsc"].Value =  DbValueConverter.getDbValueFromString(pr.AmbitoGARVANEX);
                            
                            
                cmd.Parameters["@contenutodefault"].Value =  DbValueConverter.getDbValueFromString(pr.ContenutoDefault);
                            

                // If the procedure raises an error, a SqlException propagates from here before
                // pr.Id is touched, and the transaction is left for the caller to handle.
                cmd.ExecuteNonQuery();

                // The output is written onto the object that was passed in, and that same instance
                // is returned, so callers holding the reference see the new Id.
                pr.Id = (decimal?)cmd.Parameters["@id"].Value;

                return pr;
            
            }
            

            
            // SP_AT_Obblighi_DisableEnable_UPD
            public Requirement DisableEnable(Requirement pr)
            {
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_DisableEnable_UPD", Db.getConnection(),Db.getTransaction());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
          
                // Here @id is input only: nothing is read back, and pr is returned exactly as it
                // was passed in.
                cmd.Parameters.Add("@id", SqlDbType.Decimal);
            
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@disabilitato", SqlDbType.Bit);
            
                            
                // Id and Codice are both sent with the new Disabilitato value; which of them picks
                // the row is decided by the procedure.
                cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Id);
                            
                            
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pr.Codice);
                            
                            
                cmd.Parameters["@disabilitato"].Value = DbValueConverter.getDbValueFromBooleanNullable(pr.Disabilitato);
                            

                // The affected-row count is discarded, so this method gives no sign of whether any
                // row matched.
                cmd.ExecuteNonQuery();

                

                return pr;
            
            }
            



            // SP_AT_Obblighi_byCodeWithHistory_DEL
            // Permette di eliminare con ritorno del numero di records CANCELLATI
            public int DeleteByCode(Requirement pivot)
            {
            
       
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_byCodeWithHistory_DEL", Db.getConnection(),Db.getTransaction());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
            
                // Only pivot.Codice is sent, so every row the procedure ties to that code is in
                // scope, and other pivot fields are ignored.
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                            
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Codice);
                            

                // For a stored procedure, ExecuteNonQuery returns the total number of rows changed
                // by its insert, update and delete statements, for example 7 if it deletes 2 rows
                // from one table and 5 from another. It returns -1 when the procedure sets NOCOUNT
                // ON.
                return cmd.ExecuteNonQuery();
            
            }
            
            // SP_AT_Obblighi_X_Resources_LIST
            public List<ResourceRequirement> Find(ResourceRequirement pivot)
            {
        
                List<ResourceRequirement> list = new List<ResourceRequirement>();
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_X_Resources_LIST", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                // The link rows are filtered by resource id and obligation code together.
                cmd.Parameters.Add("@resource", SqlDbType.Decimal);
                
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                            
                // pivot.Resource and pivot.Requirement must both be non-null, because their Id and
                // Codice are read directly; otherwise a NullReferenceException is thrown before
                // the procedure is called.
                cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pivot.Resource.Id);
                            
                                            
                // The obligation is matched by its code, not its Id, so the pivot's Requirement
                // needs only Codice filled in.
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Requirement.Codice);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // The helper reads Id, Resource_Id, Obbligo_Codice, Backend_Mode and
                    // Frontend_Mode; only the history helper reads the Note column.
                    ResourceRequirement p = CompileResourceRequirement(reader);

                    // CompileResourceRequirement fills only Requirement.Codice, so this list query
                    // also copies the obligation's Id (column "Ido") and its GARVANEX name onto
                    // the nested Requirement. The procedure must return both columns.
                    p.Requirement.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Ido");
                    p.Requirement.DenominazioneGARVANEX = DbValueConverter.getDbValueToString(reader, "Denominazione_GARVANEX");

                    list.Add(p);
                }

                reader.Close();

            

                return list;
            
            }
            
            // SP_AT_Obblighi_X_Resources_Storico_LIST
            public List<ResourceRequirementHistory> FindInHistory(ResourceRequirementHistory pivot)
            {
        
                List<ResourceRequirementHistory> list = new List<ResourceRequirementHistory>();
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_X_Resources_Storico_LIST", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                cmd.Parameters.Add("@resource", SqlDbType.Decimal);
                
                            
                // Here the parameter gets its value before @codice is added, unlike the other
                // methods; this order has no effect, since binding is by name.
                cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pivot.Resource.Id);
                            
                                            
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                            
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Requirement.Codice);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // CompileResourceRequirementHistory also reads Note, and Timestamp into
                    // Inserimento, so this procedure must return those on top of the link columns.
                    ResourceRequirementHistory p = CompileResourceRequirementHistory(reader);


                    // Same as the current-state list: the nested Requirement gets its Id from
                    // "Ido" and its GARVANEX name here, because the compile helper sets only the
                    // code.
                    p.Requirement.Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Ido");
                    p.Requirement.DenominazioneGARVANEX = DbValueConverter.getDbValueToString(reader, "Denominazione_GARVANEX");

                    list.Add(p);
                }

                reader.Close();

            

                return list;
            
            }
            

            
            // SP_AT_Obblighi_X_Resources_VIS
            // Ritorna NULL se non trovato
            public ResourceRequirement GetByCode(ResourceRequirement pivot)
            {
        
                 // As in the obligation lookup, null is returned when the procedure yields no row.
                 ResourceRequirement req = null;
            
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_X_Resources_VIS", Db.getConnection());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
                cmd.Parameters.Add("@resource", SqlDbType.Decimal);
                
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                            
                // The same preconditions hold as in the list query: Resource and Requirement on
                // the pivot must be non-null.
                cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pivot.Resource.Id);
                            
                                            
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pivot.Requirement.Codice);
                            

                using SqlDataReader reader = cmd.ExecuteReader();

                // Only the first row is compiled. Unlike the two list queries, nothing here copies
                // Ido or Denominazione_GARVANEX, so the nested Requirement carries just the Codice
                // read from the row.
                if (reader.Read())
                    req = CompileResourceRequirement(reader);
                    
                reader.Close();

            

                return req;
            
            }
            

            

            
            // SP_AT_Obblighi_X_Resources_REG
            public ResourceRequirementHistory Save(ResourceRequirementHistory pr)
            {
            
            
                SqlCommand cmd = new SqlCommand("SP_AT_Obblighi_X_Resources_REG", Db.getConnection(),Db.getTransaction());
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
      
          
                // As in the obligation save, @id goes in holding the current Id and comes back
                // holding the procedure's value, which is then stored in pr.Id.
                SqlParameter pIdOut = cmd.Parameters.Add("@id", SqlDbType.Decimal);
                pIdOut.Direction = ParameterDirection.InputOutput;
            
                cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            
                cmd.Parameters.Add("@codice", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@backend", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@frontend", SqlDbType.NVarChar);
            
                cmd.Parameters.Add("@note", SqlDbType.NVarChar);
            
                            
                cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Id);
                            
                            
                // The resource is sent by its Id and the obligation by its code, which is how the
                // reads identify them too.
                cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Resource.Id);
                            
                            
                cmd.Parameters["@codice"].Value =  DbValueConverter.getDbValueFromString(pr.Requirement.Codice);
                            
                            
                // BackendMode and FrontendMode pass through as plain strings; this code places no
                // rule on their values.
                cmd.Parameters["@backend"].Value =  DbValueConverter.getDbValueFromString(pr.BackendMode);
                            
                            
                cmd.Parameters["@frontend"].Value =  DbValueConverter.getDbValueFromString(pr.FrontendMode);
                            
                            
                // Note is written here, and of the read paths only the history list reads it back.
                cmd.Parameters["@note"].Value =  DbValueConverter.getDbValueFromString(pr.Note);
                            

                // Inserimento is never sent, so any timestamp later seen in the history list is
                // set on the database side.
                cmd.ExecuteNonQuery();

                // pr is updated in place and returned, so the caller's reference and the return
                // value are the same object.
                pr.Id = (decimal?)cmd.Parameters["@id"].Value;

                return pr;
            
            }
            
            

            #region "private functions"

            /// <summary>
            /// The helper builds from the current row only and never advances the reader, so the
            /// caller must already have had Read return true.
            /// </summary>
            private Requirement CompileRequirement(SqlDataReader reader)
            {
                // Column names carry underscores while properties do not; for example,
                // Denominazione_Pubblica fills DenominazionePubblica. A renamed column must change
                // here and in every procedure that returns it.
                Requirement o = new Requirement()
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),
                    Codice = DbValueConverter.getDbValueToString(reader, "Codice"),
                    Disabilitato = DbValueConverter.getDbValueToBooleanNullable(reader,"Disabilitato"),
                    DenominazionePubblica = DbValueConverter.getDbValueToString(reader, "Denominazione_Pubblica"),
                    DenominazioneInterna = DbValueConverter.getDbValueToString(reader, "Denominazione_Interna"),
                    DenominazioneGARVANEX = DbValueConverter.getDbValueToString(reader, "Denominazione_GARVANEX"),
                    DenominazioneCIVIT = DbValueConverter.getDbValueToString(reader, "Denominazione_CIVIT"),
                    DenominazioneAllegato10 = DbValueConverter.getDbValueToString(reader, "Denominazione_Allegato10"),
                    NoteConfigurazione = DbValueConverter.getDbValueToString(reader, "Note_Configurazione"),
                    NoteContenuti = DbValueConverter.getDbValueToString(reader, "Note_Contenuti"),
                    Guida = DbValueConverter.getDbValueToString(reader, "Guida"),
                    DescrizioneCIVIT = DbValueConverter.getDbValueToString(reader, "Descrizione_CIVIT"),
                    RiferimentiNormativi = DbValueConverter.getDbValueToString(reader, "Riferimenti_Normativi"),
                    RiferimentiNormativiHTML = DbValueConverter.getDbValueToString(reader, "Riferimenti_Normativi_HTML"),
                    Aggiornamento = DbValueConverter.getDbValueToString(reader, "Aggiornamento"),
                    AmbitoCIVIT = DbValueConverter.getDbValueToString(reader, "Ambito_CIVIT"),
                    AmbitoGARVANEX = DbValueConverter.getDbValueToString(reader, "Ambito_GARVANEX"),
                    ContenutoDefault = DbValueConverter.getDbValueToString(reader, "Contenuto_Default"),



                };

                return o;
            }

            /// <summary>
            /// The mapping matches CompileRequirement but leaves out Disabilitato and adds
            /// Inserimento, read from the Timestamp column through the DateTime converter.
            /// </summary>
            private RequirementHistory CompileRequirementHistory(SqlDataReader reader)
            {
                RequirementHistory o = new RequirementHistory()
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),
                    Codice = DbValueConverter.getDbValueToString(reader, "Codice"),
                    DenominazionePubblica = DbValueConverter.getDbValueToString(reader, "Denominazione_Pubblica"),
                    DenominazioneInterna = DbValueConverter.getDbValueToString(reader, "Denominazione_Interna"),
                    DenominazioneGARVANEX = DbValueConverter.getDbValueToString(reader, "Denominazione_GARVANEX"),
                    DenominazioneCIVIT = DbValueConverter.getDbValueToString(reader, "Denominazione_CIVIT"),
                    DenominazioneAllegato10 = DbValueConverter.getDbValueToString(reader, "Denominazione_Allegato10"),
                    NoteConfigurazione = DbValueConverter.getDbValueToString(reader, "Note_Configurazione"),
                    NoteContenuti = DbValueConverter.getDbValueToString(reader, "Note_Contenuti"),
                    Guida = DbValueConverter.getDbValueToString(reader, "Guida"),
                    DescrizioneCIVIT = DbValueConverter.getDbValueToString(reader, "Descrizione_CIVIT"),
                    RiferimentiNormativi = DbValueConverter.getDbValueToString(reader, "Riferimenti_Normativi"),
                    RiferimentiNormativiHTML = DbValueConverter.getDbValueToString(reader, "Riferimenti_Normativi_HTML"),
                    Aggiornamento = DbValueConverter.getDbValueToString(reader, "Aggiornamento"),
                    AmbitoCIVIT = DbValueConverter.getDbValueToString(reader, "Ambito_CIVIT"),
                    AmbitoGARVANEX = DbValueConverter.getDbValueToString(reader, "Ambito_GARVANEX"),
                    ContenutoDefault = DbValueConverter.getDbValueToString(reader, "Contenuto_Default"),


                    Inserimento = DbValueConverter.getDbValueToDateTime(reader, "Timestamp"),

                };

                return o;
            }

            /// <summary>
            /// New Resource and Requirement objects are created that hold only their keys:
            /// Resource_Id for the resource and Obbligo_Codice for the obligation. Callers that
            /// need more, like the list queries, fill the nested Requirement afterwards.
            /// </summary>
            private ResourceRequirement CompileResourceRequirement(SqlDataReader reader)
            {
                ResourceRequirement o = new ResourceRequirement()
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),
                    Resource = new Intranet.Model.Domain.Auth.Resource()
                    {
                        Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Resource_Id"),
                    },
                    Requirement = new Requirement()
                    {
                        Codice = DbValueConverter.getDbValueToString(reader, "Obbligo_Codice"),
                    },
                    BackendMode = DbValueConverter.getDbValueToString(reader, "Backend_Mode"),
                    FrontendMode = DbValueConverter.getDbValueToString(reader, "Frontend_Mode"),
                };

                return o;
            }

            /// <summary>
            /// Mirrors CompileResourceRequirement and adds Note and Inserimento, and it likewise
            /// leaves the nested Requirement with only its code, which FindInHistory then extends.
            /// </summary>
            private ResourceRequirementHistory CompileResourceRequirementHistory(SqlDataReader reader)
            {
                ResourceRequirementHistory o = new ResourceRequirementHistory()
                {
                    Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Id"),
                    Resource = new Intranet.Model.Domain.Auth.Resource()
                    {
                        Id = DbValueConverter.getDbValueToDecimalNullable(reader, "Resource_Id"),
                    },
                    Requirement = new Requirement()
                    {
                        Codice = DbValueConverter.getDbValueToString(reader, "Obbligo_Codice"),
                    },
                    BackendMode = DbValueConverter.getDbValueToString(reader, "Backend_Mode"),
                    FrontendMode = DbValueConverter.getDbValueToString(reader, "Frontend_Mode"),
                    Note = DbValueConverter.getDbValueToString(reader, "Note"),


                    Inserimento = DbValueConverter.getDbValueToDateTime(reader, "Timestamp"),

                };

                return o;
            }

            #endregion

    }
}
