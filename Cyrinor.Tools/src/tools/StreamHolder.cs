using System;
using System.Collections.Generic;
using System.IO;

namespace Cyrinor.tools
{
  /// <summary>
  /// This holds in-memory SCP records as MemoryStreams. Rest appends downloaded records to it and
  /// uploads each one in order, and Dispose releases every stream.
  /// </summary>
  public class StreamHolder:IDisposable
  {
    public List<MemoryStream> Streams { get; }
    public StreamHolder()
    {
      Streams = new List<MemoryStream>();
    }
    public StreamHolder(MemoryStream stream)
    {
      Streams = new List<MemoryStream>();
      Streams.Add(stream);
    }

    public void Dispose()
    {
      Streams.ForEach(x => { x.Dispose(); });
    }
  }
}
