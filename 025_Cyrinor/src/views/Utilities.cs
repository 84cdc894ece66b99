using System.Collections.Generic;
using System.Linq;
using Cyrinor.database;

namespace Cyrinor
{
    /// <summary>
    /// The screen figures the main activity sizes its frames with, and the copy of a selection of
    /// exams that a job works on.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Smallest screen width in dp, set by the activity.
        /// </summary>
        public static int SmallestWidthDp { get; set; }

        /// <summary>
        /// Density of the screen (pixels per dp); the frame sizes are divided by it. 1 until the
        /// metrics are known.
        /// </summary>
        public static double ScaleFactor
        {
            get
            {
                if (Metrics == null || Metrics.Density <= 0) { return 1.0; }
                return Metrics.Density;
            }
        }

        /// <summary>
        /// A copy of each exam, so later changes to the selection do not reach the job.
        /// </summary>
        public static IList<Exam> Clone(IList<Exam> exams)
        {
            return exams.Select(exam => exam.Clone()).ToList();
        }
    }
}
