/*
 * Wear positions; Unknown is the zero default, and every member serializes by its name.
 */
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary
{
    public enum WearPosition
    {
        Unknown,

        RightWrist,
        LeftWrist,
        RightArm,
        LeftArm,
        RightFoot,
        LeftFoot,
        BetweenLeg
    }
}
