/*
 * Reads and writes measure preferences, their attachment-group preferences, measure owners and
 * measure types by calling SQL Server stored procedures, one command per method call. Each method
 * builds a SqlCommand on the connection exposed by the base class's Db. Reads run on that
 * connection alone, while Setup, every Save overload and both deletes also pass
 * Db.getTransaction(), so writes join the transaction that Db holds. Rows become objects through
 * the Compile methods, which fill nested references (Resource, Preference, Owner) with their id
 * only. The IElementsDao members treat MeasureOwner as the element group and MeasureType as its
 * elements, and the LoadAll overloads chain a single-row load with a list load to return a filled
 * object.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Intranet.Model.Domain.Auth;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Db.Model.View.Attachments;
using It.Garvanex.Helper.Dao.Sql;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Attachments;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures.Preferences;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Measures;
using It.Garvanex.Db.Model.View.Elements;
using System.Collections.Generic;

namespace It.Garvanex.Db.Documentale.Model.Domain.Dao.StoredProcedure
{
    /// <summary>
    /// Serves two contracts at once: preference storage through IAdmMsrPreferencesDao and the
    /// generic group/element view through IElementsDao, where an owner is a group and a measure
    /// type is an element.
    /// </summary>
    public class AdmMsrPreferencesDaoSp : BaseDaoSp, IAdmMsrPreferencesDao, IElementsDao
    {

        #region Constructors and Destructors

        /// <summary>
        /// Both constructors only hand the connection source to BaseDaoSp, which exposes it as Db
        /// for every command below.
        /// </summary>
        public AdmMsrPreferencesDaoSp(IConnectionManager<SqlConnection, SqlTransaction> db) : base(db) { }

        public AdmMsrPreferencesDaoSp(IConnectionReaper db) : base(db) { }

        #endregion

        #region Face methods

        /// <summary>
        /// Carica una preferenza specifica
        /// </summary>
        /// <param name="pr"></param>
        /// <returns></returns>
        public Preference Load(Preference pr)
        {
            // Runs on the connection without Db.getTransaction(), like the other reads in this
            // class.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@model", SqlDbType.Int);
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);

            // The preference is located by the pair of model and resource id, not by its own Id.
            // The model enum is cast to decimal here to go through the nullable-decimal converter,
            // although the parameter is declared Int.
            cmd.Parameters["@model"].Value = DbValueConverter.getDbValueFromDecimalNullable((decimal) pr.Model);
            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Resource.Id);

            using SqlDataReader dr = cmd.ExecuteReader();
            Preference preference = null;
            // Only the first row is read; any further rows the procedure returns are ignored, and
            // no row gives a null result.
            if (dr.Read())
            {
                preference = CompilePreferenceFromReader(dr, false);
            }
            // Closing the reader frees the connection for the next command on it, which matters
            // because LoadAll issues a second query right after this one.
            dr.Close();
            return preference;
        }

        /// <summary>
        /// Restituisce la preferenza con le sue preferenze impostate
        /// </summary>
        /// <param name="demo">preferenza richiesta</param>
        /// <returns>preferenza con preferenze impostate, null se non esiste</returns>
        public Preference LoadAll(Preference demo)
        {
            // The parameter is replaced by the loaded object, a new Preference built from the row,
            // so the caller's instance is left untouched and the returned one carries the database
            // Id.
            demo = Load(demo);
            if (demo == null) return demo;
            // Runs only after Load, because group preferences are fetched by the Id that Load read
            // from the database; the demo passed in may carry only model and resource.
            demo.GroupPreferences = GroupPreferences(demo);
            return demo;
        }

        /// <summary>
        /// Restituisce vero o falso se una preferenza è stata già impostata
        /// </summary>
        /// <param name="pr">Preference da controllare</param>
        /// <returns>true se impostata, false se non</returns>
        public bool IsPreferencesSet(Preference pr)
        {
            // Asks the procedure whether a preference exists for this resource and model, using
            // the same key pair as Load but returning a flag instead of a row.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_ISSET", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@model", SqlDbType.Int);

            /* Output Params */
            SqlParameter result = cmd.Parameters.Add("@isset", SqlDbType.Int);
            // The answer comes back in this output parameter, not in a result set, which is why
            // ExecuteNonQuery is enough.
            result.Direction = ParameterDirection.Output;

            cmd.Parameters["@model"].Value = DbValueConverter.getDbValueFromDecimalNullable((decimal)pr.Model);
            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Resource.Id);

            cmd.ExecuteNonQuery();

            // Any nonzero value counts as set: 1 or 3 both give true, only 0 gives false.
            int isset = (int)cmd.Parameters["@isset"].Value;
            return (isset != 0);
        }

        /// <summary>
        /// Carica tutte le preferenze di gruppo di quella preferenza
        /// </summary>
        /// <param name="pr">Modello delle preferenze</param>
        /// <returns>Lista di preferenze di gruppo</returns>
        public List<GroupPreference> GroupPreferences(Preference pr)
        {
            // Lists the attachment-group rows of one preference, keyed by the preference's own Id
            // rather than by model and resource.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_Att_Grp_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@preference", SqlDbType.Decimal);

            cmd.Parameters["@preference"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Id);

            using SqlDataReader dr = cmd.ExecuteReader();
            // An empty list, never null, is returned when the preference has no group rows.
            List<GroupPreference> groups = new List<GroupPreference>();
            while (dr.Read())
            {
                GroupPreference gp = CompileGroupPreferenceFromReader(dr, false);
                groups.Add(gp);
            }
            dr.Close();
            return groups;
        }

        /// <summary>
        /// Carica la lista di tipi preferenza tipo per il modello specificato
        /// </summary>
        /// <param name="pr">Modello per il quale si vuole i tipi gruppo di preferenze</param>
        /// <returns>Lista dei tipi gruppo</returns>
        public List<MeasureModelGroupType> ListGroupType(Preference pr)
        {
            // Reads the attachment group types allowed for the preference's model; only pr.Model
            // is used from the argument.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_Att_Grp_To_Msr_Mdl_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@model", SqlDbType.Int);

            // The model is sent as its int value through getDbValueFromInt, which turns NotSet (0)
            // into a database null.
            cmd.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int) pr.Model);

            using SqlDataReader dr = cmd.ExecuteReader();
            // As in the other list methods, no rows give an empty list.
            List<MeasureModelGroupType> groupsType = new List<MeasureModelGroupType>();
            while (dr.Read())
            {
                MeasureModelGroupType gp = CompileMeasureModelGroupTypeFromReader(dr, false);
                groupsType.Add(gp);
            }
            dr.Close();
            return groupsType;
        }

        #region Elements and elements group methods

        /// <summary>
        /// Carica il proprietario richiesto
        /// </summary>
        /// <param name="ow">Proprietario da caricare</param>
        /// <returns>Proprietario caricato correttamente, nullo se non trovato</returns>
        public MeasureOwner GetOwner(MeasureOwner ow)
        {
            // Looks an owner up by its Id alone; the rest of the argument is ignored.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Owner_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@id", SqlDbType.Decimal);

            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(ow.Id);

            using SqlDataReader dr = cmd.ExecuteReader();
            MeasureOwner result = null;
            // A missing owner gives null, which LoadAll(IElementGroup) relies on to return null
            // itself.
            if (dr.Read()) result = CompileMeasureOwnerFromReader(dr, false);
            dr.Close();
            return result;
        }

        /// <summary>
        /// Ricerca i proprietari filtrati per le preferenze date in input
        /// </summary>
        /// <param name="ow">Preferences filter.</param>
        /// <returns>Lista dei proprietari </returns>
        public List<MeasureOwner> Find(MeasureOwner ow)
        {
            // Filters owners by resource, type and name; each field goes through its converter, so
            // a filter left empty is passed as whatever database value the converter produces for
            // it.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Owner_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@type", SqlDbType.Int);
            cmd.Parameters.Add("@name", SqlDbType.NVarChar);

            // ow.Resource must not be null, because its Id is read here without a check; the same
            // holds in ListOwner and in Save(IElementGroup).
            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(ow.Resource.Id);
            // The owner type is a MeasureModels value, sent as its int.
            cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)ow.Type);
            cmd.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(ow.Name);

            using SqlDataReader dr = cmd.ExecuteReader();
            List<MeasureOwner> owners = new List<MeasureOwner>();
            while (dr.Read())
            {
                MeasureOwner result = CompileMeasureOwnerFromReader(dr, false);
                owners.Add(result);
            }
            dr.Close();
            return owners;
        }

        /// <summary>
        /// Carica la lista di proprietari per la risorsa data
        /// </summary>
        /// <param name="ow">Proprietari da caricare</param>
        /// <returns>Lista dei proprietari</returns>
        public List<MeasureOwner> ListOwner(MeasureOwner ow)
        {
            // Unlike Find, this lists owners of a resource by type and a validity start date
            // instead of by name.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Owner_ByResourceId_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@type", SqlDbType.Int);
            cmd.Parameters.Add("@valid_from", SqlDbType.DateTime);

            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(ow.Resource.Id);
            cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int)ow.Type);
            // ValidFrom is nullable and passed through the nullable-date converter, so an owner
            // without a start date still gives a value for the parameter.
            cmd.Parameters["@valid_from"].Value = DbValueConverter.getDbValueFromDateTimeNullable(ow.ValidFrom);

            using SqlDataReader dr = cmd.ExecuteReader();
            List<MeasureOwner> owners = new List<MeasureOwner>();
            while (dr.Read())
            {
                MeasureOwner result = CompileMeasureOwnerFromReader(dr, false);
                owners.Add(result);
            }
            dr.Close();
            return owners;
        }

        /// <summary>
        /// Carica il tipo richiesto
        /// </summary>
        /// <param name="ty">Tipo da caricare</param>
        /// <returns>Tipo caricato correttamente, nullo se non trovato</returns>
        public MeasureType GetType(MeasureType ty)
        {
            // Loads one measure type by Id, which LoadAll(IElement) uses to serve the IElementsDao
            // contract.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Type_VIS", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@id", SqlDbType.Decimal);

            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(ty.Id);

            using SqlDataReader dr = cmd.ExecuteReader();
            MeasureType result = null;
            // A missing row gives null.
            if (dr.Read()) result = CompileMeasureTypeFromReader(dr, false);
            dr.Close();
            return result;
        }

        /// <summary>
        /// Carica la lista di tipi per il proprietario dato
        /// </summary>
        /// <param name="type">Tipi da caricare</param>
        /// <returns>Lista di tipi di misure</returns>
        public List<MeasureType> ListType(MeasureType type)
        {
            // Lists the measure types belonging to one owner, optionally narrowed by a validity
            // start date.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Type_ByOwnerId_LIST", Db.getConnection());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@owner", SqlDbType.Decimal);
            cmd.Parameters.Add("@valid_from", SqlDbType.DateTime);

            // type.Owner must be set, since its Id is read directly; callers in this class build a
            // MeasureType with only Owner filled.
            cmd.Parameters["@owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(type.Owner.Id);
            // In Elements and LoadAll(IElementGroup) ValidFrom is left unset on the probe object,
            // so the nullable-date converter receives no date there.
            cmd.Parameters["@valid_from"].Value = DbValueConverter.getDbValueFromDateTimeNullable(type.ValidFrom);

            using SqlDataReader dr = cmd.ExecuteReader();
            List<MeasureType> types = new List<MeasureType>();
            while (dr.Read())
            {
                MeasureType result = CompileMeasureTypeFromReader(dr, false);
                types.Add(result);
            }
            dr.Close();
            return types;
        }

        /// <summary>
        /// Imposta i valori di default della preferenza
        /// </summary>
        /// <param name="pr">Modello da impostare</param>
        public void Setup(Preference pr)
        {
            // Writes default settings for the resource and model inside the current transaction;
            // nothing is read back, so the caller must reload to see the result.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_SETUP", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@model", SqlDbType.Int);

            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Resource.Id);
            // Here the model goes through the int converter, while Load and IsPreferencesSet send
            // it through the decimal one.
            cmd.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int)pr.Model);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Salva un preferenza
        /// </summary>
        /// <param name="pr">La prefereza da impostare</param>
        /// <returns></returns>
        public Preference Save(Preference pr)
        {
            // Insert or update is left to the procedure: the Id goes in and comes back through the
            // same parameter.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input/Output Params */
            SqlParameter id = cmd.Parameters.Add("@id", SqlDbType.Decimal);
            // InputOutput lets the procedure return the Id it assigned; with a null pr.Id sent in
            // and 42 written back, pr.Id becomes 42 below.
            id.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@model", SqlDbType.Int);
            cmd.Parameters.Add("@window_publication_from", SqlDbType.DateTime);
            cmd.Parameters.Add("@window_publication_to", SqlDbType.DateTime);

            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Id);
            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Resource.Id);
            cmd.Parameters["@model"].Value = DbValueConverter.getDbValueFromInt((int) pr.Model);
            cmd.Parameters["@window_publication_from"].Value =
                DbValueConverter.getDbValueFromDateTimeNullable(pr.WindowPublicationFrom);
            cmd.Parameters["@window_publication_to"].Value =
                DbValueConverter.getDbValueFromDateTimeNullable(pr.WindowPublicationTo);

            // Runs inside Db's transaction, so the row and its new Id are only durable once that
            // transaction is committed.
            cmd.ExecuteNonQuery();

            // The argument itself is updated and returned, so the caller's object and the returned
            // one are the same instance.
            pr.Id = (decimal?) cmd.Parameters["@id"].Value;

            return pr;
        }

        /// <summary>
        /// Salva una preferenza di gruppo
        /// </summary>
        /// <param name="pr">La prefereza da impostare</param>
        /// <returns></returns>
        public GroupPreference Save(GroupPreference pr)
        {
            // Same insert-or-update pattern as Save(Preference), for one attachment-group row of a
            // preference.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Preferences_Att_Grp_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input/Output Params */
            SqlParameter id = cmd.Parameters.Add("@id", SqlDbType.Decimal);
            id.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@preference", SqlDbType.Decimal);
            cmd.Parameters.Add("@visibility", SqlDbType.Int);
            cmd.Parameters.Add("@attachment_group_type", SqlDbType.Int);

            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Id);
            // pr.Preference must be set and should already carry its Id, for example from
            // Save(Preference) run first in the same transaction.
            cmd.Parameters["@preference"].Value = DbValueConverter.getDbValueFromDecimalNullable(pr.Preference.Id);
            // Visibility and group type are enums stored as ints; the reader maps them back from
            // the default_visibility and attachment_group_type columns.
            cmd.Parameters["@visibility"].Value = DbValueConverter.getDbValueFromInt((int)pr.Visibility);
            cmd.Parameters["@attachment_group_type"].Value = DbValueConverter.getDbValueFromInt((int)pr.Type);

            cmd.ExecuteNonQuery();

            // The Id written back by the procedure replaces the one on the argument, which is then
            // returned.
            pr.Id = (decimal?)cmd.Parameters["@id"].Value;

            return pr;
        }

        /// <summary>
        /// lettura di un elemento gruppo
        /// </summary>
        /// <param name="group">elemento gruppo da leggere</param>
        /// <returns></returns>
        public IElementGroup LoadAll(IElementGroup group)
        {
            // Only the group's Id is used. The owner is re-read from the database, and its
            // elements are replaced by the measure types listed for it; null if there is no owner.
            MeasureOwner owner = GetOwner(new MeasureOwner() {Id = group.Id});
            // Returning early avoids listing types for an owner that does not exist.
            if (owner == null) return null;
            List<MeasureType> lt = ListType(new MeasureType() {Owner = owner});
            // Each MeasureType is upcast to IElement; the list holds the same objects ListType
            // built.
            owner.Elements = lt.ConvertAll(o => (IElement) o);
            return owner;
        }

        /// <summary>
        /// lettura di un elemento
        /// </summary>
        /// <param name="element">elemento da leggere</param>
        /// <returns></returns>
        public IElement LoadAll(IElement element)
        {
            // Only element.Id is used; the rest of the element is ignored.
            return GetType(new MeasureType() {Id = element.Id});
        }

        /// <summary>
        /// Funzione per la lettura degli elementi appartenenti a un gruppo.
        /// Gli elementi del gruppo vengono ordinate per ordinamento del gruppo
        /// </summary>
        /// <param name="group">gruppo di appartenenza</param>
        /// <returns></returns>
        public List<IElementGroup> ElementGroups(IElementGroup group)
        {
            // Only owners can act as groups here; any other IElementGroup is rejected before a
            // query is made.
            if (!(group is MeasureOwner))
                throw new InvalidCastException("this DAO need an instance of MeasureOwner to do this operations");

            // The group doubles as the filter for ListOwner, so its Resource, Type and ValidFrom
            // decide which owners come back, and the results are returned as IElementGroup.
            return ListOwner((MeasureOwner) group).ConvertAll(o => (IElementGroup) o);
        }

        /// <summary>
        /// Returns the measure types of an owner as IElement, using only the owner's Id in a fresh
        /// probe object.
        /// </summary>
        public List<IElement> Elements(IElementGroup grp)
        {
            if (!(grp is MeasureOwner))
                throw new InvalidCastException("this DAO need an instance of MeasureOwner to do this operations");

            MeasureOwner owner = (MeasureOwner) grp;

            // A new MeasureType is built as the query argument so that the owner passed in is not
            // changed.
            List<MeasureType> lmt = ListType(new MeasureType() {Owner = owner});
            return lmt.ConvertAll(o => (IElement) o);
        }

        /// <summary>
        /// salvataggio proprietario
        /// </summary>
        /// <param name="group">elemento da salvare</param>
        /// <returns>proprietario</returns>
        public IElementGroup Save(IElementGroup group)
        {
            // As in ElementGroups, a non-owner group throws InvalidCastException.
            if (!(group is MeasureOwner))
                throw new InvalidCastException("this DAO need an instance of MeasureOwner to do this operations");

            MeasureOwner owner = (MeasureOwner) group;

            // An owner reporting isEmpty() is returned as it is, with no command run and its Id
            // unchanged.
            if (owner.isEmpty()) return owner;

            // Same insert-or-update pattern through an InputOutput Id as the preference saves.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Owner_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input/Output Params */
            SqlParameter id = cmd.Parameters.Add("@id", SqlDbType.Decimal);
            id.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@resource", SqlDbType.Decimal);
            cmd.Parameters.Add("@name", SqlDbType.NVarChar);
            cmd.Parameters.Add("@notes", SqlDbType.NVarChar);
            cmd.Parameters.Add("@type", SqlDbType.Int);
            cmd.Parameters.Add("@start", SqlDbType.DateTime);
            cmd.Parameters.Add("@end", SqlDbType.DateTime);

            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(owner.Id);
            // The owner's ValidFrom and ValidTo map to the @start and @end parameters, while reads
            // map them from valid_from and valid_to.
            cmd.Parameters["@resource"].Value = DbValueConverter.getDbValueFromDecimalNullable(owner.Resource.Id);
            cmd.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(owner.Name);
            cmd.Parameters["@notes"].Value = DbValueConverter.getDbValueFromString(owner.Notes);
            cmd.Parameters["@type"].Value = DbValueConverter.getDbValueFromInt((int) owner.Type);
            cmd.Parameters["@start"].Value = DbValueConverter.getDbValueFromDateTimeNullable(owner.ValidFrom);
            cmd.Parameters["@end"].Value = DbValueConverter.getDbValueFromDateTimeNullable(owner.ValidTo);

            cmd.ExecuteNonQuery();

            // The returned object is the argument with its Id replaced by what the procedure wrote
            // back.
            owner.Id = (decimal?) cmd.Parameters["@id"].Value;

            return owner;
        }

        /// <summary>
        /// salvataggio tipo misura
        /// </summary>
        /// <param name="element">elemento da salvare</param>
        /// <returns>elemento</returns>
        public IElement Save(IElement element)
        {
            // Only MeasureType instances can be saved as elements; unlike the group save, there is
            // no empty check, so every call reaches the database.
            if (!(element is MeasureType))
                throw new InvalidCastException("this DAO need an instance of MeasureType to do this operations");

            MeasureType type = (MeasureType)element;

            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Type_REG", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input/Output Params */
            SqlParameter id = cmd.Parameters.Add("@id", SqlDbType.Decimal);
            id.Direction = ParameterDirection.InputOutput;
            cmd.Parameters.Add("@owner", SqlDbType.Decimal);
            cmd.Parameters.Add("@name", SqlDbType.NVarChar);
            cmd.Parameters.Add("@notes", SqlDbType.NVarChar);
            cmd.Parameters.Add("@start", SqlDbType.DateTime);
            cmd.Parameters.Add("@end", SqlDbType.DateTime);

            cmd.Parameters["@id"].Value = DbValueConverter.getDbValueFromDecimalNullable(type.Id);
            // type.Owner must be set; its Id links the type to its owner.
            cmd.Parameters["@owner"].Value = DbValueConverter.getDbValueFromDecimalNullable(type.Owner.Id);
            cmd.Parameters["@name"].Value = DbValueConverter.getDbValueFromString(type.Name);
            cmd.Parameters["@notes"].Value = DbValueConverter.getDbValueFromString(type.Notes);
            cmd.Parameters["@start"].Value = DbValueConverter.getDbValueFromDateTimeNullable(type.ValidFrom);
            cmd.Parameters["@end"].Value = DbValueConverter.getDbValueFromDateTimeNullable(type.ValidTo);

            cmd.ExecuteNonQuery();

            // As with owners, the procedure's output Id is copied onto the argument before it is
            // returned.
            type.Id = (decimal?)cmd.Parameters["@id"].Value;

            return type;
        }

        /// <summary>
        /// Cancellazione dell'elemento specificato
        /// </summary>
        /// <param name="element">elemento da cancellare</param>
        /// <returns></returns>
        public int DeleteElement(IElement element)
        {
            // Deletes a measure type by Id inside the current transaction.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Type_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@id", SqlDbType.Decimal);

            // The Id is assigned directly here, without the DbValueConverter step used everywhere
            // else.
            cmd.Parameters["@id"].Value = element.Id;

            // Returns the count that ExecuteNonQuery reports for the procedure.
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Cancellazione del gruppo specificato
        /// </summary>
        /// <param name="group">gruppo da cancellare</param>
        /// <returns></returns>
        public int DeleteGroup(IElementGroup group)
        {
            // Deletes an owner by Id inside the current transaction; the group may be any
            // IElementGroup since only its Id is read.
            SqlCommand cmd = new SqlCommand("SP_Adm_Msr_Owner_DEL", Db.getConnection(), Db.getTransaction());
            cmd.CommandType = CommandType.StoredProcedure;

            /* Input Params */
            cmd.Parameters.Add("@id", SqlDbType.Decimal);

            cmd.Parameters["@id"].Value = group.Id;

            // The result is the count ExecuteNonQuery reports.
            return cmd.ExecuteNonQuery();
        }

        #endregion

        #endregion

        #region Compile Method

        /// <summary>
        /// Maps the current reader row to a Preference; Resource is a stub holding only its id, and
        /// the measure_model int is cast to MeasureModels without a range check.
        /// </summary>
        public Preference CompilePreferenceFromReader(SqlDataReader reader, bool bo)
        {
            return new Preference()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                Resource = new Resource() {Id = DbValueConverter.getDbValueToDecimalNullable(reader, "resource")},
                Model = (MeasureModels) DbValueConverter.getDbValueToInt(reader, "measure_model"),
                WindowPublicationFrom = DbValueConverter.getDbValueToDateTimeNullable(reader, "window_publication_from"),
                WindowPublicationTo = DbValueConverter.getDbValueToDateTimeNullable(reader, "window_publication_to"),
            };
        }

        /// <summary>
        /// Maps one attachment-group row; the parent Preference is a stub with only its id, so
        /// callers needing its data must load it separately.
        /// </summary>
        public GroupPreference CompileGroupPreferenceFromReader(SqlDataReader reader, bool bo)
        {
            return new GroupPreference()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                Preference = new Preference() {Id = DbValueConverter.getDbValueToDecimalNullable(reader, "preference")},
                Visibility =
                    (AttachmentStatus) DbValueConverter.getDbValueToInt(reader, "default_visibility"),
                Type = (AttachmentType) DbValueConverter.getDbValueToInt(reader, "attachment_group_type"),
            };
        }

        /// <summary>
        /// Maps a row pairing a measure model with an attachment group type, both cast from their
        /// stored ints.
        /// </summary>
        public MeasureModelGroupType CompileMeasureModelGroupTypeFromReader(SqlDataReader reader, bool bo)
        {
            return new MeasureModelGroupType()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                Model = (MeasureModels) DbValueConverter.getDbValueToInt(reader, "measure_model"),
                GroupType = (AttachmentType) DbValueConverter.getDbValueToInt(reader, "attachment_group_type"),
            };
        }

        /// <summary>
        /// The owner's type column is read as a MeasureModels value, the same enum preferences use
        /// for their model.
        /// </summary>
        public MeasureOwner CompileMeasureOwnerFromReader(SqlDataReader reader, bool bo)
        {
            return new MeasureOwner()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                Resource = new Resource() { Id = DbValueConverter.getDbValueToDecimalNullable(reader, "resource") },
                Name = DbValueConverter.getDbValueToString(reader, "name"),
                Notes = DbValueConverter.getDbValueToString(reader, "notes"),
                Type = (MeasureModels) DbValueConverter.getDbValueToInt(reader, "type"),
                ValidFrom = DbValueConverter.getDbValueToDateTimeNullable(reader, "valid_from"),
                ValidTo = DbValueConverter.getDbValueToDateTimeNullable(reader, "valid_to"),
            };
        }

        /// <summary>
        /// Maps a measure type row; Owner is a stub with only its id, which is why
        /// LoadAll(IElement) returns a type whose owner has no name or resource.
        /// </summary>
        public MeasureType CompileMeasureTypeFromReader(SqlDataReader reader, bool bo)
        {
            return new MeasureType()
            {
                Id = DbValueConverter.getDbValueToDecimalNullable(reader, "id"),
                Owner = new MeasureOwner() {Id = DbValueConverter.getDbValueToDecimalNullable(reader, "owner")},
                Name = DbValueConverter.getDbValueToString(reader, "name"),
                Notes = DbValueConverter.getDbValueToString(reader, "notes"),
                ValidFrom = DbValueConverter.getDbValueToDateTimeNullable(reader, "valid_from"),
                ValidTo = DbValueConverter.getDbValueToDateTimeNullable(reader, "valid_to"),
            };
        }
        #endregion
    }
}
