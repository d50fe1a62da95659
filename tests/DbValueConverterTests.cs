/*
 * Tests DbValueConverter in both directions: values meant as unset (null, zero, DateTime.MinValue,
 * and an empty string when asked) go to the database as DBNull, and DBNull read back becomes a
 * default or null. The read tests use a string-typed DataTable reader, so every conversion there
 * parses text. The last test checks that the base DAO and a personal-data DAO both throw
 * ArgumentException when given a reaper that is not also a connection manager.
 */
using System;
using System.Data;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.Domain.Dao.StoredProcedure;
using It.Garvanex.Helper.Dao.Sql;
using Xunit;

namespace It.Tests
{
    public class DbValueConverterTests
    {
        [Fact]
        public void ValuesToTheDatabaseTurnUnsetIntoNull()
        {
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromString(null));
            // An empty string is kept as is by default; it becomes DBNull only when the second
            // argument is true, while a non-empty string is kept either way.
            Assert.Equal("", DbValueConverter.getDbValueFromString(""));
            Assert.Equal("", DbValueConverter.getDbValueFromString("", false));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromString("", true));
            Assert.Equal("x", DbValueConverter.getDbValueFromString("x", true));
            // Zero counts as unset for plain decimals and ints, but the nullable variants keep 0
            // and treat only null as unset. For DateTime, MinValue is unset in both variants.
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromDecimal(0));
            Assert.Equal(2.5m, DbValueConverter.getDbValueFromDecimal(2.5m));
            Assert.Equal(0m, DbValueConverter.getDbValueFromDecimalNullable(0));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromDecimalNullable(null));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromInt(0));
            Assert.Equal(0, DbValueConverter.getDbValueFromIntNullable(0));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromDateTime(DateTime.MinValue));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromDateTimeNullable(DateTime.MinValue));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromDateTimeNullable(null));
            Assert.Equal(new DateTime(2020, 1, 2), DbValueConverter.getDbValueFromDateTime(new DateTime(2020, 1, 2)));
            // Booleans are written as the lowercase text "false" or "true", not as bool values.
            Assert.Equal("false", DbValueConverter.getDbValueFromBoolean(false));
            Assert.Equal("true", DbValueConverter.getDbValueFromBooleanNullable(true));
            Assert.Equal(DBNull.Value, DbValueConverter.getDbValueFromBooleanNullable(null));
        }

        [Fact]
        public void ValuesFromTheDatabaseReadNullAsDefaults()
        {
            // All five columns are strings. Row one holds real values, row two is all DBNull for
            // the default and null cases, and row three holds only a flag of "1".
            DataTable table = new DataTable();
            foreach (string name in new[] { "Flag", "When", "Count", "Amount", "Name" })
                table.Columns.Add(name, typeof(string));
            table.Rows.Add("True", "2020-01-02", "7", "3", "x");
            table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            table.Rows.Add("1", DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            DataTableReader reader = table.CreateDataReader();

            reader.Read();
            // The text "True" parses to true through both the plain and the nullable reader.
            Assert.True(DbValueConverter.getDbValueToBoolean(reader, "Flag"));
            Assert.Equal(true, DbValueConverter.getDbValueToBooleanNullable(reader, "Flag"));
            Assert.Equal(new DateTime(2020, 1, 2), DbValueConverter.getDbValueToDateTime(reader, "When"));
            Assert.Equal(7, DbValueConverter.getDbValueToInt(reader, "Count"));
            // The decimal and string readers are also called as extension methods on the reader.
            Assert.Equal(3m, reader.getDbValueToDecimal("Amount"));
            Assert.Equal("x", reader.getDbValueToString("Name"));

            reader.Read();
            // With DBNull, the plain readers give false, MinValue, 0 or 0m, and the nullable and
            // string readers give null.
            Assert.False(DbValueConverter.getDbValueToBoolean(reader, "Flag"));
            Assert.Null(DbValueConverter.getDbValueToBooleanNullable(reader, "Flag"));
            Assert.Equal(DateTime.MinValue, DbValueConverter.getDbValueToDateTime(reader, "When"));
            Assert.Null(DbValueConverter.getDbValueToDateTimeNullable(reader, "When"));
            Assert.Equal(0, DbValueConverter.getDbValueToInt(reader, "Count"));
            Assert.Null(DbValueConverter.getDbValueToIntNullable(reader, "Count"));
            Assert.Equal(0m, reader.getDbValueToDecimal("Amount"));
            Assert.Null(DbValueConverter.getDbValueToDecimalNullable(reader, "Amount"));
            Assert.Null(reader.getDbValueToString("Name"));

            // Booleans are read as their text: only true/false parse.
            reader.Read();
            Assert.Throws<FormatException>(() => DbValueConverter.getDbValueToBoolean(reader, "Flag"));
        }

        /// <summary>
        /// Implements only IConnectionReaper, with empty methods, so the DAO constructors get a
        /// reaper that is nothing more.
        /// </summary>
        private class OnlyReaper : IConnectionReaper
        {
            public void Open() { }
            public void BeginTransaction() { }
            public void CommitTransaction() { }
            public void RollBackTransaction() { }
            public void Close() { }
        }

        [Fact]
        public void DaoRefusesAReaperThatIsNoConnectionManager()
        {
            // Both constructors reject the stub when they are called, before any database work.
            Assert.Throws<ArgumentException>(() => new BaseDaoSp(new OnlyReaper()));
            Assert.Throws<ArgumentException>(() => new Intranet.Model.Domain.Dao.StoredProcedure.PersonalDataDaoSp(new OnlyReaper()));
        }
    }
}
