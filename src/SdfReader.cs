/*
 * Reads stability-index rows and event records from a SQL Server Compact database file and copies
 * them into caller-supplied lists. SdfReader opens one shared connection at the start of each
 * getter and closes it in that getter's finally block, so each call is self-contained. Calls on
 * one instance must not overlap. Date columns pass through getDateTime, which returns milliseconds
 * whether the column holds 32-bit or 64-bit values. Failures are reported as integer codes, with
 * details printed only when Debug is on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlServerCe;

namespace SdfReader
{
    public class SdfReader
    {
        /// <summary>
        /// Status codes returned by the getters. The shown methods return ERR_OK, ERR_CONN or
        /// ERR_SQL.
        /// </summary>
        public static int ERR_OK = 0;
        public static int ERR_CONN = 1;
        public static int ERR_SQL = 2;
        public static int ERR_IO = 3;
        public static int ERR_OTHER = 4;

        private String sdfFilename;
        /// <summary>
        /// One connection shared by every call on this instance. tryConnect sets its connection
        /// string and closeConnection closes it after each query.
        /// </summary>
        private SqlCeConnection cnn = new SqlCeConnection();
        private bool debug = false;

        public SdfReader(String filename)
        {
            this.sdfFilename = filename;
        }

        public bool Debug
        {
            get { return debug; }
            set { debug = value; }
        }

        /// <summary>
        /// Appends one WmiIndex per StabilityIndex row, newest Idx first, and does not clear the
        /// list. Columns are read by ordinal from SELECT *, so a change in the table's column order
        /// breaks the mapping. If a row fails partway, rows added before it stay in the list and
        /// ERR_SQL is returned.
        /// </summary>
        public int getIndexes(List<WmiIndex> list)
        {
            if (!tryConnect())
                return ERR_CONN;

            SqlCeDataReader reader = null;

            try
            {
                // Retrieve the data.
                String sql = "SELECT * FROM StabilityIndex ORDER BY Idx DESC";
                SqlCeCommand command = new SqlCeCommand(sql, cnn);
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    WmiIndex idx = new WmiIndex();
                    idx.RelID = reader.GetGuid(1).ToString();
                    idx.StartMeasurementDate = getDateTime(reader, 2);
                    idx.EndMeasurementDate = getDateTime(reader, 3);
                    idx.SystemStabilityIndex = reader.GetDouble(6);
                    idx.TimeGenerated = getDateTime(reader, 7);

                    list.Add(idx);
                }
                return ERR_OK;
            }
            catch (Exception ex)
            {
                printDebug("Type: " + ex.GetType().Name);
                printDebug("Error: " + ex.Message);
                printDebug("StackTrace:\r\n" + ex.StackTrace);
                return ERR_SQL;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                // Runs on success and on error, so the connection is never left open for the next
                // call.
                closeConnection();
            }
        }

        /// <summary>
        /// Builds one WmiRecords per event, with each event's detail strings joined in as extra
        /// rows. Because every join is INNER, only events with at least one detail row and all
        /// lookup strings present appear in the list.
        /// </summary>
        public int getRecords(List<WmiRecords> list)
        {
            if (!tryConnect())
                return ERR_CONN;

            SqlCeDataReader reader = null;

            try
            {
                // Retrieve the data.
                String sql = "SELECT ed.Idx AS Idx, "
                            + "cn.StringData AS ComputerName, "
                            + "ed.EventID AS EventIdentifier, "
                            + "log.StringData AS Logfile, "
                            + "msg.StringData AS Message, "
                            + "prd.StringData AS ProductName, "
                            + "ed.RecordNumber AS RecordNumber, "
                            + "src.StringData AS SourceName, "
                            + "ed.EventTime AS TimeGenerated, "
                            + "usr.StringData AS SysUser, "
                            + "detStr.StringData AS InsertionString "
                            + "FROM RacWmiEventData ed "
                            + "INNER JOIN RacWmiEventStringHash cn ON cn.HashValue = ed.ComputerNameID "
                            + "INNER JOIN RacWmiEventStringHash src ON src.HashValue = ed.ProviderID "
                            + "INNER JOIN RacWmiEventStringHash log ON log.HashValue = ed.ChannelID "
                            + "INNER JOIN RacWmiEventStringHash usr ON usr.HashValue = ed.UserNameID "
                            + "INNER JOIN RacWmiMessageStringHash msg ON msg.HashValue = ed.MessageID "
                            + "INNER JOIN RacWmiEventProductNameStringHash prd ON prd.HashValue = ed.ProductNameID "
                            + "INNER JOIN RacWmiEventDataDetail det ON det.Fk_Idx = ed.Idx "
                            + "INNER JOIN RacwmiEventDetailStringHash detStr ON detStr.HashValue = det.StringID "
                            + "ORDER BY ed.Idx DESC, det.PositionID ASC";
                SqlCeCommand command = new SqlCeCommand(sql, cnn);
                reader = command.ExecuteReader();
                WmiRecords rec = null;
                // prev starts at -1 so the first row always starts a new record. This relies on -1
                // never being a real Idx.
                int idx = 0, prev = -1;

                while (reader.Read())
                {
                    idx = reader.GetInt32(0);

                    // Rows come sorted by Idx and then PositionID, so all rows of one event are
                    // adjacent. For Idx values 7, 7, 5 this yields two records, the first holding
                    // two insertion strings in position order.
                    if (idx != prev)
                    {
                        rec = new WmiRecords();
                        rec.ComputerName = reader.GetString(1);
                        rec.EventIdentifier = reader.GetInt32(2);
                        rec.Logfile = reader.GetString(3);
                        rec.Message = reader.GetString(4);
                        rec.ProductName = reader.GetString(5);
                        rec.RecordNumber = reader.GetInt64(6);
                        rec.SourceName = reader.GetString(7);
                        rec.TimeGenerated = getDateTime(reader, 8);
                        rec.SysUser = reader.GetString(9);
                        rec.InsertionStrings.Add(reader.GetString(10));
                        
                        list.Add(rec);
                        prev = idx;
                    }
                    else
                    {
                        rec.InsertionStrings.Add(reader.GetString(10));
                    }
                }
                return ERR_OK;
            }
            catch (Exception ex)
            {
                printDebug("Type: " + ex.GetType().Name);
                printDebug("Error: " + ex.Message);
                printDebug("StackTrace:\r\n" + ex.StackTrace);
                return ERR_SQL;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                closeConnection();
            }
        }

        /// <summary>
        /// Points the connection at the file, then opens it. If the file's format is rejected, it
        /// runs SqlCeEngine.Upgrade on the same connection string and opens again. Any failure,
        /// including a failed upgrade or second open, is printed and returns false.
        /// </summary>
        private bool tryConnect()
        {
            cnn.ConnectionString = "Data Source=" + this.sdfFilename;

            try
            {
                try
                {
                    cnn.Open();
                }
                catch (SqlCeInvalidDatabaseFormatException fex)
                {
                    printDebug("FormatException: " + fex.Message);
                    SqlCeEngine en = new SqlCeEngine(cnn.ConnectionString);
                    en.Upgrade();
                    cnn.Open();
                }
            }
            catch (Exception ex)
            {
                printDebug("Exception: " + ex.Message);
                return false;
            }

            return true;
        }

        private void closeConnection()
        {
            cnn.Close();
        }

        /// <summary>
        /// Returns the column as milliseconds. If it can be read as Int32, the value is multiplied
        /// by 1000, so 5 becomes 5000. Otherwise GetInt32 throws InvalidCastException and the
        /// column is read as Int64. That value is divided by 10000 and then a fixed offset is
        /// subtracted.
        /// </summary>
        private long getDateTime(SqlCeDataReader reader, int idx)
        {
            long value = 0;
            try
            {
                // 32 bit date
                int v32 = reader.GetInt32(idx);
                printDebug("Value 32: " + v32);
                value = (long)v32 * 1000;
            }
            catch (InvalidCastException)
            {
                // 64 bit date, get milliseconds
                value = reader.GetInt64(idx);
                printDebug("Value 64: " + value);
                value = value / 10000 - 11644473600000;
            }
            printDebug("Value: " + value);
            return value;
        }

        /// <summary>
        /// Writes to the console only while Debug is true.
        /// </summary>
        private void printDebug(String msg)
        {
            if (debug)
                Console.WriteLine(msg);
        }
    }
}
