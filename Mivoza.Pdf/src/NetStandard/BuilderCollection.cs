/*
 * Declares a flags enumeration with a zero member, five members that each set a single bit, and
 * one member that combines all five bits.
 */
using System;
using System.Security;

namespace Mivoza.Pdf.NetStandard
{
    [Flags]
    internal enum BuilderCollection
    {
       address = 0,
       previousAddress = 1,
       outputMap = 2,
       containerSet = 4,
       variableEnabled = 8,
       parentContainer = 16,
       /// <summary>
       /// 31 is 1|2|4|8|16, so idHandle sets every bit of the other members.
       /// </summary>
       idHandle = 31,
    }
}
