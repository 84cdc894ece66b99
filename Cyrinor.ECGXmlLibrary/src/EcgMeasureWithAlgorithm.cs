/*
 * A measure with units that also names the algorithm used. Algorithm is a public field rather than
 * a property.
 */
using System;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasureWithAlgorithm<ValueType, UnitsType, AlgorithmType> : EcgMeasure<ValueType, UnitsType>
        where ValueType : struct
        where UnitsType : struct
        where AlgorithmType : struct
    {
        public AlgorithmType? Algorithm ;
    }
}
