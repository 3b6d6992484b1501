/*
 * Holds the counters of one progress report and formats them into a single string in ToString.
 */
using System;
using Archive.Lookup;

namespace Reporting
{
    /// <summary>
    /// 进度信息
    /// </summary>
    internal class ProgressReport
    {
        public string Name { get; set; }

        public int Index { get; set; }

        public int Total { get; set; }

        public int Passed { get; set; }

        public int Failed { get; set; }

        public int Skipped { get; set; }

        public float Percent { get; set; }

        public override string ToString()
        {
            // Percent is scaled by 100 here, so 0.25 prints as 25. Failed comes before Passed in
            // the argument array.
            return string.Format((string)CryptoHelper.DecryptString(22186)
                , new object[] { this.Name, this.Index, this.Total, this.Failed, this.Passed, this.Skipped, this.Percent * 100f });
        }
    }
}
