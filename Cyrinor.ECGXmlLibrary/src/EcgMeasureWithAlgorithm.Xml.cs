/*
 * Extends the measure with units by an Algorithm attribute. The base chain reads SourceType, the
 * value and Units before this constructor reads Algorithm, and serialization appends the Algorithm
 * attribute to the list the bases build.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasureWithAlgorithm<ValueType, UnitsType, AlgorithmType>
    {
        public EcgMeasureWithAlgorithm()
        {
        }

        internal EcgMeasureWithAlgorithm(XElement source) : base(source)
        {
            this.Algorithm = source.Attribute("Algorithm").GetEnum<AlgorithmType>();
        }

        /// <summary>
        /// Hides the inherited factory, so the QTC list in EcgMeasures gets objects whose Algorithm
        /// is set.
        /// </summary>
        internal static new EcgMeasureWithAlgorithm<ValueType, UnitsType, AlgorithmType> FromXmlElement(XElement element)
        {
            if (element != null) return new EcgMeasureWithAlgorithm<ValueType, UnitsType, AlgorithmType>(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            var list = base.ToXElementContent();
            list.AddRange(new List<object>()
            {
                XmlUtils.NewAttribute<AlgorithmType?>("Algorithm", this.Algorithm)
            });
            return list;
        }
    }
}
