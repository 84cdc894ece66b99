/*
 * Declares a reader contract returning MwlItem entries; the MwlQuery argument may be omitted.
 */
using System.Collections.Generic;
using Plugins.Entity;

namespace Plugins.Plugin
{
    public interface IMwlReader
    {
        List<MwlItem> Read(MwlQuery query = null);
    }
}
