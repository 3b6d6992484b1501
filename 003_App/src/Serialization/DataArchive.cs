/*
 * Parses a binary archive file in one pass inside the constructor, which reads a header, a list of
 * fixed-size progress records, a fixed-size trailer and up to three counted sections. Each private
 * Read method consumes bytes from the shared reader, so they must run in this exact order. Only
 * the records are kept for callers; names, counts and the trailer label are stored for ToString,
 * and section entries are skipped unread. The second and third sections are optional and are read
 * only while bytes remain.
 */
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using Archive.Lookup;
using Reporting;

namespace Serialization
{
    class DataArchive
    {
        int recordCount;
        readonly List<ProgressReport> records;

        ValueWrapper archiveName;
        ValueWrapper archiveInfo;
        ValueWrapper trailerName;
        ValueWrapper firstSectionName;
        ValueWrapper secondSectionName;
        ValueWrapper thirdSectionName;

        int firstSectionCount;
        int secondSectionCount;
        int thirdSectionCount;

        string trailerLabel;

        public DataArchive(string path)
        {
            // Encoding.Unicode makes each ReadChars character two UTF-16 bytes, so the
            // fixed-length text fields below are twice their character count on disk.
            using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(path), Encoding.Unicode))
            {
                records = new List<ProgressReport>();

                this.ReadHeader(binaryReader);

                // A count of zero or less leaves the list empty rather than failing.
                int i = 0;
                while (i < this.recordCount)
                {
                    this.records.Add(this.ReadRecord(binaryReader));
                    i++;
                }

                this.ReadTrailer(binaryReader);
                this.ReadFirstSection(binaryReader);

                // Stopping when the stream is exhausted lets files that end after the first or
                // second section load without an end-of-stream exception.
                bool atEnd = binaryReader.BaseStream.Position == binaryReader.BaseStream.Length;
                if (atEnd)
                {
                    return;
                }

                this.ReadSecondSection(binaryReader);

                atEnd = binaryReader.BaseStream.Position == binaryReader.BaseStream.Length;
                if (atEnd)
                {
                    return;
                }

                this.ReadThirdSection(binaryReader);
                // This end-of-file check only runs in debug builds.
                Debug.Assert(binaryReader.BaseStream.Position == binaryReader.BaseStream.Length);
            }

        }

        /// <summary>
        /// Returns the same list instance, so changes made by callers are seen by this archive.
        /// </summary>
        public List<ProgressReport> Records
        {
            get
            {
                return this.records;
            }
        }

        /// <summary>
        /// The record count read here controls how many records the constructor reads next.
        /// </summary>
        private void ReadHeader(BinaryReader reader)
        {
            this.archiveName = ValueWrapper.Read(reader);
            this.archiveInfo = ValueWrapper.Read(reader);
            this.recordCount = reader.ReadInt32();
        }

        /// <summary>
        /// Each record takes 116 bytes: eight ints (32), one float (4), four ints (16) and 32
        /// two-byte characters (64). Only Index, Percent, Passed, Total, Failed, Skipped and Name
        /// are kept.
        /// </summary>
        private ProgressReport ReadRecord(BinaryReader reader)
        {
            ProgressReport report = new ProgressReport();
            // This int and the six after Index are read only to move past their bytes.
            reader.ReadInt32();
            report.Index = reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            report.Percent = reader.ReadSingle();
            report.Passed = reader.ReadInt32();
            report.Total = reader.ReadInt32();
            report.Failed = reader.ReadInt32();
            report.Skipped = reader.ReadInt32();

            // The name is null-padded, so it is cut at the first '\0'. For example, "Abc\0..."
            // gives "Abc", and a field with no '\0' keeps all 32 characters.
            char[] array = reader.ReadChars(32);
            int i = 0;
            while (i < array.Length && array[i] != '\0')
            {
                i++;
            }
            report.Name = new string(array, 0, i);
            return report;
        }

        /// <summary>
        /// Reads a 34-character null-padded label (68 bytes), then discards 98 more bytes to reach
        /// the first section.
        /// </summary>
        private void ReadTrailer(BinaryReader reader)
        {
            this.trailerName = ValueWrapper.Read(reader);
            char[] array = reader.ReadChars(34);
            int i = 0;
            while (i < array.Length && array[i] != '\0')
            {
                i++;
            }
            this.trailerLabel = new string(array, 0, i);
            reader.ReadBytes(98);
        }

        private void ReadFirstSection(BinaryReader reader)
        {
            this.firstSectionName = ValueWrapper.Read(reader);
            this.firstSectionCount = reader.ReadInt32();

            // Each entry is a fixed 20 bytes and is skipped, so only the count affects the
            // position.
            for (int i = 0; i < this.firstSectionCount; i++)
            {
                reader.ReadBytes(20);
            }
        }

        void ReadSecondSection(BinaryReader reader)
        {
            this.secondSectionName = ValueWrapper.Read(reader);
            this.secondSectionCount = reader.ReadInt32();

            for (int i = 0; i < this.secondSectionCount; i++)
            {
                // Entries here are 24 bytes each.
                reader.ReadBytes(24);
            }
        }

        void ReadThirdSection(BinaryReader reader)
        {
            this.thirdSectionName = ValueWrapper.Read(reader);
            // When the name has zero length, no count follows, and thirdSectionCount stays 0.
            bool hasContent = this.thirdSectionName.GetLength() > 0;
            if (!hasContent)
            {
                return;
            }

            this.thirdSectionCount = reader.ReadInt32();
            for (int j = 0; j < this.thirdSectionCount; j++)
            {
                // Entries here are 36 bytes each.
                reader.ReadBytes(36);
            }
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The format strings come from CryptoHelper.DecryptString, and each record is
            // formatted through its own string conversion.
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22294), this.archiveName);
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22334), this.archiveInfo);
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22374), this.recordCount);
            foreach (ProgressReport report in this.records)
            {
                stringBuilder.AppendFormat(CryptoHelper.DecryptString(22418), report);
            }
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22448), this.trailerName);
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22492), this.trailerLabel);
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22524), this.firstSectionName, this.firstSectionCount);
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22592), this.secondSectionName, this.secondSectionCount);
            stringBuilder.AppendFormat(CryptoHelper.DecryptString(22660), this.thirdSectionName, this.thirdSectionCount);
            return stringBuilder.ToString();
        }
    }
}
