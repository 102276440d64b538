/*
 * Runs the reader from the command line on the file named by the first argument. It fills and
 * prints the stability readings first and then the events, each preceded by the integer result
 * code of its call. Both calls run whatever the first one returns. The exit code favours the
 * readings result.
 */
using System;
using System.Collections.Generic;

namespace SdfReader
{
    /// <summary>
    /// Reads a reliability file and prints its readings and events.
    /// Usage: dotnet run --project example -- FILE [--debug]
    /// </summary>
    public static class Program
    {
        public static int Main(String[] args)
        {
            // With no arguments it prints usage and exits with 1 without touching any file.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- FILE [--debug]");
                return 1;
            }

            SdfReader reader = new SdfReader(args[0]);
            // The flag is accepted only at index 1 or later, so a file path that is itself
            // "--debug" at index 0 does not turn debug output on.
            reader.Debug = Array.IndexOf(args, "--debug") > 0;

            List<WmiIndex> indexes = new List<WmiIndex>();
            int indexResult = reader.getIndexes(indexes);
            Console.WriteLine("getIndexes: " + indexResult);
            foreach (WmiIndex idx in indexes)
            {
                Console.WriteLine("  " + idx.RelID + " start " + idx.StartMeasurementDate + " end " + idx.EndMeasurementDate
                    + " index " + idx.SystemStabilityIndex + " generated " + idx.TimeGenerated);
            }

            List<WmiRecords> records = new List<WmiRecords>();
            int recordResult = reader.getRecords(records);
            Console.WriteLine("getRecords: " + recordResult);
            foreach (WmiRecords rec in records)
            {
                Console.WriteLine("  " + rec.TimeGenerated + " " + rec.ComputerName + " " + rec.Logfile + " " + rec.SourceName
                    + " event " + rec.EventIdentifier + " record " + rec.RecordNumber + " user " + rec.SysUser
                    + " product " + rec.ProductName + ": " + rec.Message + " [" + String.Join(", ", rec.InsertionStrings) + "]");
            }

            // Returns the readings code unless it is ERR_OK, in which case it returns the events
            // code. For example, ERR_CONN from getIndexes is returned even if getRecords
            // succeeded.
            return indexResult != SdfReader.ERR_OK ? indexResult : recordResult;
        }
    }
}
