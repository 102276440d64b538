/*
 * Holds one stability-index row as getIndexes fills it. Dates are stored in milliseconds as
 * produced by SdfReader.getDateTime. getIndexes never sets DisrupCount or Flags, so they stay null
 * for rows read there.
 */
using System;

namespace SdfReader
{
    public class WmiIndex
    {
        private String relID;
        /// <summary>
        /// Milliseconds, filled by getDateTime from the row's second date column.
        /// </summary>
        private long startMeasurementDate;
        private long endMeasurementDate;
        private double systemStabilityIndex;
        private long timeGenerated;
        /// <summary>
        /// Kept as a string, although its name suggests a count.
        /// </summary>
        private String disrupCount;
        private String flags;

        public String RelID
        {
            get { return relID; }
            set { relID = value; }
        }

        public long StartMeasurementDate
        {
            get { return startMeasurementDate; }
            set { startMeasurementDate = value; }
        }

        public long EndMeasurementDate
        {
            get { return endMeasurementDate; }
            set { endMeasurementDate = value; }
        }

        public double SystemStabilityIndex
        {
            get { return systemStabilityIndex; }
            set { systemStabilityIndex = value; }
        }

        public long TimeGenerated
        {
            get { return timeGenerated; }
            set { timeGenerated = value; }
        }

        public string DisrupCount
        {
            get { return disrupCount; }
            set { disrupCount = value; }
        }

        public string Flags
        {
            get { return flags; }
            set { flags = value; }
        }

    }
}
