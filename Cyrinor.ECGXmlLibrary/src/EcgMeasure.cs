/*
 * A measured value with its source type plus an optional units enum, where both type parameters
 * must be value types.
 */
using System.ComponentModel.DataAnnotations;
using System;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasure<ValueType, UnitsType> : EcgMeasureNoUnits<ValueType>
        where ValueType : struct
        where UnitsType : struct
    {
        public UnitsType? Units { get; set; }
    }
}
