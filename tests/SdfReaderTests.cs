/*
 * Tests the reader against SQLite files built during each test inside a temporary folder that
 * Dispose deletes with all its contents. Sample files come from the RacWmiDatabase.sql script,
 * optionally followed by extra SQL. Other files are built from a short script or from plain text.
 * These check the ERR_CONN and ERR_SQL codes, the in-place raise of an older format version, and
 * that error lines reach the console only when Debug is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

namespace SdfReader
{
    public class SdfReaderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder.
        /// </summary>
        private String Folder { get; } = Directory.CreateTempSubdirectory("sdfreader").FullName;

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Makes a new file in the test folder by running script on it.
        /// </summary>
        private String makeFile(String script)
        {
            // A fresh Guid name lets one test make several files in the same folder without
            // collisions.
            String path = Path.Combine(Folder, Guid.NewGuid() + ".sdf");
            // Pooling=False makes disposal really close the file, so Dispose can delete the folder
            // afterwards.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                connection.Open();
                // ExecuteNonQuery runs every statement of a multi-statement script, not just the
                // first.
                new SqliteCommand(script, connection).ExecuteNonQuery();
            }
            return path;
        }

        /// <summary>
        /// Makes a file from stubs/RacWmiDatabase.sql, then runs extraSql on it.
        /// </summary>
        private String makeSample(String extraSql = "")
        {
            return makeFile(File.ReadAllText("RacWmiDatabase.sql") + extraSql);
        }

        private static long userVersion(String path)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                connection.Open();
                return (long)new SqliteCommand("PRAGMA user_version", connection).ExecuteScalar();
            }
        }

        private static void assertReadings(List<WmiIndex> list)
        {
            // Each reading is flattened to one space-separated string. The expected order puts the
            // larger start value 1700086400000 before 1700000000000.
            Assert.Equal(new List<String>
            {
                "7c9e6679-7425-40de-944b-e07fc1f90ae7 1700086400000 1700090000000 8.25 1700086400000",
                "0f8fad5b-d9cb-469f-a165-70867728950e 1700000000000 1700003600000 10 1700000000000"
            }, list.ConvertAll(i => String.Join(" ", i.RelID, i.StartMeasurementDate, i.EndMeasurementDate,
                i.SystemStabilityIndex, i.TimeGenerated)));
        }

        [Fact]
        public void getIndexesReadsReadingsNewestFirst()
        {
            List<WmiIndex> list = new List<WmiIndex>();

            Assert.Equal(SdfReader.ERR_OK, new SdfReader(makeSample()).getIndexes(list));
            assertReadings(list);
        }

        [Fact]
        public void getRecordsReadsEventsWithDetailStringsInOrder()
        {
            List<WmiRecords> list = new List<WmiRecords>();

            Assert.Equal(SdfReader.ERR_OK, new SdfReader(makeSample()).getRecords(list));

            Assert.Equal(new List<String>
            {
                "HOST1|11707|Setup|Installation completed successfully.|Sample Tool|4294967302|MsiInstaller|1700086400000|SYSTEM|Sample Tool,0",
                "HOST1|1000|Application|Faulting application name: app.exe|app.exe|4294967301|Application Error|1700000000000|SYSTEM|app.exe,1.0.0.0,c0000005"
            }, list.ConvertAll(r => String.Join("|", r.ComputerName, r.EventIdentifier, r.Logfile, r.Message, r.ProductName,
                r.RecordNumber, r.SourceName, r.TimeGenerated, r.SysUser, String.Join(",", r.InsertionStrings))));
        }

        [Fact]
        public void unreadableFilesGiveConnectionOrSqlErrors()
        {
            String missing = Path.Combine(Folder, "missing.sdf");
            String notDatabase = Path.Combine(Folder, "text.sdf");
            File.WriteAllText(notDatabase, "This is not a database file, only some text.");
            // Has a valid version of 4 but no tables, so opening succeeds and only the queries
            // fail.
            String noTables = makeFile("PRAGMA user_version = 4;");

            Assert.Equal(SdfReader.ERR_CONN, new SdfReader(missing).getIndexes(new List<WmiIndex>()));
            Assert.Equal(SdfReader.ERR_CONN, new SdfReader(missing).getRecords(new List<WmiRecords>()));
            // A failed open must not leave an empty file behind.
            Assert.False(File.Exists(missing));
            // A plain text file fails while opening, which gives ERR_CONN rather than ERR_SQL.
            Assert.Equal(SdfReader.ERR_CONN, new SdfReader(notDatabase).getIndexes(new List<WmiIndex>()));
            Assert.Equal(SdfReader.ERR_SQL, new SdfReader(noTables).getIndexes(new List<WmiIndex>()));
            Assert.Equal(SdfReader.ERR_SQL, new SdfReader(noTables).getRecords(new List<WmiRecords>()));
        }

        [Fact]
        public void oldFormatIsUpgradedInPlaceAndRead()
        {
            // Version 3 is below the required 4, so the read must go through the upgrade first.
            String path = makeSample("PRAGMA user_version = 3;");
            List<WmiIndex> list = new List<WmiIndex>();

            Assert.Equal(SdfReader.ERR_OK, new SdfReader(path).getIndexes(list));
            assertReadings(list);
            // Confirms the upgrade rewrote the file itself to version 4.
            Assert.Equal(4, userVersion(path));
        }

        [Fact]
        public void debugWritesErrorLinesOnlyWhenSet()
        {
            String noTables = makeFile("PRAGMA user_version = 4;");
            // The real console writer is restored in finally, so a failed assertion cannot leave
            // later tests writing into a StringWriter.
            TextWriter console = Console.Out;
            try
            {
                StringWriter quiet = new StringWriter();
                Console.SetOut(quiet);
                new SdfReader(noTables).getIndexes(new List<WmiIndex>());
                // With Debug left at its default, a failing query writes nothing at all.
                Assert.Equal("", quiet.ToString());

                StringWriter loud = new StringWriter();
                Console.SetOut(loud);
                SdfReader reader = new SdfReader(noTables);
                reader.Debug = true;
                Assert.Equal(SdfReader.ERR_SQL, reader.getIndexes(new List<WmiIndex>()));
                Assert.Contains("Error: ", loud.ToString());
                // The debug line carries SQLite's own error text for the missing table.
                Assert.Contains("no such table: StabilityIndex", loud.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
