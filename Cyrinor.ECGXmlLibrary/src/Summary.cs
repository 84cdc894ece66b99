/*
 * Grades a result; Undefined is the zero value, so an unset field holds it.
 */
namespace Cyrinor.ECGXmlLibrary
{
    public enum Summary
	{
		Undefined,
		Normal,
		Borderline,
		Abnormal,
		BadQuality
	}
}
