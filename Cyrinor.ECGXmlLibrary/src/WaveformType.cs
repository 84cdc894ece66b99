/*
 * Waveform kinds; with no XmlEnum attributes, XML uses the member names as written.
 */
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary
{
	public enum WaveformType
	{
		Unknown,
		Median,
		Rhythm
    }
}
