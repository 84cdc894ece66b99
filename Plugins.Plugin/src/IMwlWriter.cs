/*
 * Declares exam kinds and a writer contract with four methods, each taking a user name, an integer
 * id, extra text and a byte payload.
 */
using Plugins.Entity;

namespace Plugins.Plugin
{
    /// <summary>
    /// UNKNOWN has the value zero, so an unset ExamType field reads as UNKNOWN.
    /// </summary>
    public enum ExamType
    {
        UNKNOWN,
        RESTING,
        PDF_HOLTER,
        PDF_STRESS,
        PDF_ABPM,

        RAW_HOLTER,
        RAW_STRESS,
        RAW_ABPM,

        RAW_SINGLELEAD
    }

    public interface IMwlWriter
    {
        /// <summary>
        /// In all four methods the exam type defaults to RESTING when left out.
        /// </summary>
        void SetCompleted(string username, int id, string extraInfo, byte[] scp, ExamType type = ExamType.RESTING);
        void SetRevised(string username, int id, string extraInfo, byte[] data, ExamType type = ExamType.RESTING);
        void SetConfirmed(string username, int id, string extraInfo, byte[] data, ExamType type = ExamType.RESTING);
        /// <summary>
        /// Only this method takes a second byte array, which defaults to null.
        /// </summary>
        void SetSigned(string username, int id, string extraInfo, byte[] pdf, ExamType type = ExamType.RESTING, byte[] nativeDocument = null);
    }
}
