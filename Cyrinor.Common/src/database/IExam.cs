/*
 * Contract for exam records: settable id and patient id, read-only full name.
 */
namespace Cyrinor.database
{
    public interface IExam
    {
        long Id         { get; set; }
        string PatientId  { get; set; }
        string FullName { get; }
    }
}
