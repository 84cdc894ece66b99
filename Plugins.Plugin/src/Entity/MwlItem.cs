namespace Plugins.Entity
{
    /// <summary>
    /// One order of a modality worklist, as the worklist server sends it. All values are text:
    /// dates yyyyMMdd, times HHmmss, Age like "52 Y", Height like "175 cm", Weight like "70 kg",
    /// Gender M/F/U/X, Race U/C/B/O.
    /// </summary>
    public class MwlItem
    {
        public string AccessionNumber { get; set; }
        public string Age { get; set; }
        public string Birthdate { get; set; }
        public string ExtraInfo { get; set; }
        public string FirstName { get; set; }
        public string Gender { get; set; }
        public string Height { get; set; }
        public string Weight { get; set; }
        public string LastName { get; set; }
        public string Location { get; set; }
        public string Notes { get; set; }
        public string PatientID { get; set; }
        public string Race { get; set; }
        public string ReasonForStudy { get; set; }
        public string ScheduledDate { get; set; }
        public string ScheduledTime { get; set; }
        public string VisitId { get; set; }
    }
}
