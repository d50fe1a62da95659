using System;
using System.Data.SqlClient;

namespace It.Garvanex.Helper.Dao.Sql
{
    /// <summary>
    /// Classe per la conversione dei valori da utilizzare
    /// in combinazione con i parametri del database
    /// </summary>
    public static class DbValueConverter
    {
        /// <summary>
        /// Converte una stringa in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare una stringa in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromString(string fieldvalue)
        {
            // A null string becomes DBNull, but an empty string is passed through unchanged; use
            // the overload with emptycontrol to null empty strings too.
            if (fieldvalue == null)
                return DBNull.Value;
            return fieldvalue;
        }

        /// <summary>
        /// Converte una stringa in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <param name="emptycontrol">Se true, anche la stringa vuota viene convertita in DBNull</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare una stringa in un parametro
        /// rappresentante un campo di tipo stringa</returns>
        public static object getDbValueFromString(string fieldvalue, bool emptycontrol)
        {
            // When emptycontrol is false, this behaves exactly like the single-argument overload,
            // so "" is stored as an empty string, not NULL.
            if (emptycontrol)
            {
                if (string.IsNullOrEmpty(fieldvalue))
                    return DBNull.Value;
                return fieldvalue;
            }
            else
                return getDbValueFromString(fieldvalue);
        }


        /// <summary>
        /// Converte un decimale in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare un decimale in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromDecimal(decimal fieldvalue)
        {
            // Zero is treated as "not set" and written as NULL, so a real 0 can never be stored
            // through this method; use the nullable overload when 0 is a valid value.
            if (fieldvalue == 0)
                return DBNull.Value;
            return fieldvalue;
        }

        /// <summary>
        /// Converte un decimale in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare un decimale in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromDecimalNullable(decimal? fieldvalue)
        {
            if (!fieldvalue.HasValue)
                return DBNull.Value;
            return fieldvalue;
        }

        /// <summary>
        /// Converte un booleano in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare un booleano in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromBooleanNullable(bool? fieldvalue)
        {
            // Booleans are sent as the strings "true"/"false", not as bit values; the reading side
            // parses them back with bool.Parse on the field's text.
            if (fieldvalue.HasValue)
                return fieldvalue.Value ? "true" : "false";

            return DBNull.Value;
        }

        /// <summary>
        /// Converte un booleano in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare un booleano in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromBoolean(bool fieldvalue)
        {
            // No null case here: false is always written as "false", never as NULL.
            return fieldvalue ? "true" : "false";
        }

        /// <summary>
        /// Converte un intero in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare un intero in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromInt(int fieldvalue)
        {
            // Zero maps to NULL, so an id or count of 0 cannot be stored this way; reading back
            // with getDbValueToInt turns that NULL into 0 again.
            if (fieldvalue == 0)
                return DBNull.Value;
            return fieldvalue;
        }

        /// <summary>
        /// Converte un intero in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare un intero in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromIntNullable(int? fieldvalue)
        {
            if (!fieldvalue.HasValue)
                return DBNull.Value;
            return fieldvalue;
        }

        /// <summary>
        /// Converte una data in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare una data in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromDateTime(DateTime fieldvalue)
        {

            // DateTime.MinValue (the default of an unset DateTime) is treated as "no date" and
            // stored as NULL.
            if (fieldvalue.Equals(DateTime.MinValue))
                return DBNull.Value;
            return fieldvalue;
        }

        /// <summary>
        /// Converte una data in un valore di tipo valido utilizzabile come parametro
        /// che punta ad un database
        /// </summary>
        /// <param name="fieldvalue">Valore del campo da convertire</param>
        /// <returns>Un oggetto di tipo object,in grado di rappresentare una data in un parametro
        /// rappresentante un campo di database</returns>
        public static object getDbValueFromDateTimeNullable(DateTime? fieldvalue)
        {
            if (fieldvalue.HasValue)
            {
                // A nullable holding DateTime.MinValue is also stored as NULL, matching the
                // non-nullable overload.
                if (fieldvalue.Equals(DateTime.MinValue))
                    return DBNull.Value;
                return fieldvalue;
            }
            return DBNull.Value;
        }


        public static bool? getDbValueToBooleanNullable(System.Data.Common.DbDataReader reader, String fieldname)
        {
            // The field is read as text and parsed, so it must hold "True"/"False" in any letter
            // case; any other text throws FormatException.
            return reader[fieldname] != DBNull.Value ? (bool?)bool.Parse(reader[fieldname].ToString()) : null;
        }
        /// <summary>
        /// converte un campo dbnull nel corrispondente booleano
        /// </summary>
        public static bool getDbValueToBoolean(System.Data.Common.DbDataReader reader, String fieldname)
        {
            // NULL reads back as false, so NULL and false cannot be told apart by the caller.
            return reader[fieldname] != DBNull.Value ? bool.Parse(reader[fieldname].ToString()) : false;
        }
        /// <summary>
        /// converte un campo dbnull nel corrispondente datetime
        /// </summary>
        public static DateTime getDbValueToDateTime(System.Data.Common.DbDataReader reader, String fieldname)
        {
            // NULL reads back as DateTime.MinValue, the same value the writer turns into NULL.
            // Parsing the text uses the current culture, so the date format must match it.
            return reader[fieldname] != DBNull.Value ? DateTime.Parse(reader[fieldname].ToString()) : default(DateTime);
        }
        /// <summary>
        /// converte un campo dbnull nel corrispondente datetime nullable
        /// </summary>
        public static DateTime? getDbValueToDateTimeNullable(System.Data.Common.DbDataReader reader, String fieldname)
        {
            return reader[fieldname] != DBNull.Value ? (DateTime?)DateTime.Parse(reader[fieldname].ToString()) : null;
        }

        /// <summary>
        /// converte un campo dbnull nel corrispondente int
        /// </summary>
        public static int getDbValueToInt(System.Data.Common.DbDataReader reader, String fieldname)
        {
            // NULL reads back as 0, mirroring getDbValueFromInt, which writes 0 as NULL.
            return reader[fieldname] != DBNull.Value ? int.Parse(reader[fieldname].ToString()) : 0;
        }
        /// <summary>
        /// converte un campo dbnull nel corrispondente int?
        /// </summary>
        public static int? getDbValueToIntNullable(System.Data.Common.DbDataReader reader, String fieldname)
        {
            return reader[fieldname] != DBNull.Value ? (int?)int.Parse(reader[fieldname].ToString()) : null;
        }
        /// <summary>
        /// converte un campo dbnull nel corrispondente decimal
        /// </summary>
        public static decimal getDbValueToDecimal(this System.Data.Common.DbDataReader reader, String fieldname)
        {
            // Parsing goes through ToString and the current culture; with a comma decimal
            // separator, "1,5" reads as 1.5.
            return reader[fieldname] != DBNull.Value ? decimal.Parse(reader[fieldname].ToString()) : 0;
        }

        /// <summary>
        /// converte un campo dbnull nel corrispondente decimal?
        /// </summary>
        public static decimal? getDbValueToDecimalNullable(System.Data.Common.DbDataReader reader, String fieldname)
        {
            return reader[fieldname] != DBNull.Value ? (decimal?)decimal.Parse(reader[fieldname].ToString()) : null;
        }

        /// <summary>
        /// converte un campo dbnull nel corrispondente string
        /// </summary>
        public static string getDbValueToString(this System.Data.Common.DbDataReader reader, String fieldname)
        {            
            // NULL is returned as null rather than as an empty string.
            return reader[fieldname] != DBNull.Value ? reader[fieldname].ToString() : null;
        }
    }
}
