/*
 * The common base of all measures: a required source type and a required nullable value of any
 * struct type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasureNoUnits<ValueType>: Model where ValueType : struct 
    {
        [Required]
        public SourceType? SourceType { get; set; }

        [Required]
        public ValueType? Value { get; set; }

    }
}
