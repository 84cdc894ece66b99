/*
 * An integer frequency with units. Both are [Required], so leaving either null fails validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class Frequency : Model
    {
        [Required]
        public Int32? Value { get; set; }
        [Required]
        public FrequencyUnits? Units { get; set; }
    }
}
