/*
 * Holds a page number, lists of points keyed by integer, and a lead-fail flag.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;

namespace Cyrinor
{
    [Obfuscation(Exclude = true, Feature = "all")]
    public struct PrintJob
    {
        public Int16 PageNumber;
        public Dictionary<int, List<PointF>> Points;
        public bool isLeadFail;
    }
}
