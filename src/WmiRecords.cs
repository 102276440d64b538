/*
 * Holds one event built by getRecords: single-valued fields come from the first row of an event.
 * InsertionStrings collects column 10 from that row and from each following row with the same Idx.
 * Times are milliseconds from SdfReader.getDateTime.
 */
using System;
using System.Collections.Generic;

namespace SdfReader
{
    public class WmiRecords
    {
        private String computerName;
        private int eventIdentifier;
        private List<String> insertionStrings;
        private String logfile;
        private String message;
        private String productName;
        private long recordNumber;
        private String sourceName;
        private long timeGenerated;
        private String sysUser;

        /// <summary>
        /// Creates the list here so getRecords can add the first insertion string directly without
        /// a null check.
        /// </summary>
        public WmiRecords()
        {
            insertionStrings = new List<String>();
        }

        public String ComputerName
        {
            get { return computerName; }
            set { computerName = value; }
        }

        public int EventIdentifier
        {
            get { return eventIdentifier; }
            set { eventIdentifier = value; }
        }

        /// <summary>
        /// The setter replaces the whole list, including with null. Later Add calls would then
        /// throw.
        /// </summary>
        public List<String> InsertionStrings
        {
            get { return insertionStrings; }
            set { insertionStrings = value;  }
        }

        public String Logfile
        {
            get { return logfile; }
            set { logfile = value; }
        }

        public String Message
        {
            get { return message; }
            set { message = value; }
        }

        public String ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        /// <summary>
        /// Read with GetInt64, so the RecordNumber column must be a 64-bit integer.
        /// </summary>
        public long RecordNumber
        {
            get { return recordNumber; }
            set { recordNumber = value; }
        }

        public String SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        public long TimeGenerated
        {
            get { return timeGenerated; }
            set { timeGenerated = value; }
        }

        public String SysUser
        {
            get { return sysUser; }
            set { sysUser = value; }
        }
    }
}
