/*
 * Holds the review state for an ECG: status, emergency level, summary, free-text conclusion, three
 * timestamps, three user roles and the measurements. Only Measures is [Required], and every other
 * member may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class Annotations : Model
    {
        public Status? Status { get; set; }
        public Byte? EmergencyLevel { get; set; }
        public Summary? Summary { get; set; }
        public String Conclusion { get; set; }
        public DateTime? TimeOfReview { get; set; }
        public DateTime? TimeOfAnalyst { get; set; }
        public DateTime? TimeOfReception { get; set; }
        public UserGeneralization ReviewerPhysician { get; set; }
        public UserGeneralization Analyst { get; set; }
        public UserGeneralization AttendingPhysician { get; set; }

        [Required]
        public EcgMeasures Measures { get; set; }
    }
}
