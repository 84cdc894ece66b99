using System.Collections.Generic;
using Mivoza.Pdf.Imaging.Tiff;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TiffDecoder
    {
		List<TiffCodec> address;
        internal TiffDecoder()
        {
			address = new List<TiffCodec>();
        }

        internal List<TiffCodec> WorkList
        {
            get
            {
                return address;
            }
        }


        internal void Initialize(Stream address)
        {
            // Offsets count from the stream start, and both optional passes run.
            Initialize(address, 0L, true, true);
        }

        internal void Initialize(Stream address, long previousAddress, bool outputMap, bool containerSet)
        {
            BitmapProvider bitmapProvider = null;

            byte firstByte = (byte)address.ReadByte();
            byte secondByte = (byte)address.ReadByte();

            // Per TIFF, "II" and "MM" are the two byte-order marks; anything else is rejected.
            if (firstByte == 0x49 && secondByte == 0x49) bitmapProvider = new FormToken(address);
            else if (firstByte == 0x4D && secondByte == 0x4D) bitmapProvider = new AssistantConverter(address);
            else throw new TiffDecodeException("Invalid TIFF marker, unknown byte order");

            int marker = bitmapProvider.ListMemory();
            if (marker != 42) throw new TiffDecodeException(string.Format("Invalid TIFF marker, expected value 42, actual value: {0}", marker));

            HashSet<long> visitedOffsets = new HashSet<long>();
            while (true)
            {
                uint nextIFDOffset = bitmapProvider.CloneBuilder();

                if (nextIFDOffset <= 0) break;
                // Directory offsets are taken relative to previousAddress; a directory starting at
                // or past the stream end stops the walk.
                if ((previousAddress + nextIFDOffset) >= address.Length) break;
                // An offset already seen ends the walk, so a directory chain that points back to
                // itself cannot loop forever.
                if (!visitedOffsets.Add(previousAddress + nextIFDOffset)) break;

                long position = address.Seek(previousAddress + nextIFDOffset, System.IO.SeekOrigin.Begin);

                short entriesCount = bitmapProvider.ListMemory();
                if (entriesCount < 0) break;

                TiffCodec entryReader = new TiffCodec(bitmapProvider, !outputMap);
                this.address.Add(entryReader);

                while (entriesCount > 0)
                {
                    DialogDictionary entry = CloseBitmap(bitmapProvider);
                    if (entry == null) break;

                    // A repeated tag replaces the earlier entry with the same tag.
                    entryReader.TagList[entry.CloneBuilder] = entry;

                    entriesCount--;
                }
            }

            // Each pass runs over every directory before the next pass starts.
            foreach (TiffCodec item in this.address)
            {
                item.ConnectBuilder();
            }

            foreach (TiffCodec item in this.address)
            {
                item.AllocateAssistant();
            }

            if (outputMap)
            {
                foreach (TiffCodec item in this.address)
                {
                    item.UncheckStore();
                }
            }

            if (containerSet)
            {
                foreach (TiffCodec item in this.address)
                {
                    item.SplitPciture();
                }
            }
        }

        DialogDictionary CloseBitmap(BitmapProvider address)
        {
            ushort dialogItemFilter = address.CloseBitmap();
            // A zero tag is treated as the end of this directory's entries.
            if (dialogItemFilter <= 0) return null;


            TemplateInfo entryType = (TemplateInfo)address.ListMemory();
            int itemCount = address.AddDialog();

            uint offsetOrValue = 0;
            if ((entryType == TemplateInfo.previousAddress) && (itemCount == 1))
            {
                offsetOrValue = address.CloseBitmap();
                // A single 16-bit value fills only half of the 4-byte value field; the two spare
                // bytes are read so the next entry starts in place.
                short padding = address.ListMemory();
            }
            else offsetOrValue = address.CloneBuilder();

            DialogDictionary entry = new DialogDictionary();
            entry.CloneBuilder = (StubInvoker)dialogItemFilter;
            entry.BatchBuildClient = entryType;

            entry.OpenEditor = offsetOrValue;
            entry.ExitActivity = itemCount;

            if (entryType == TemplateInfo.containerSet)
            {
                long originalPosition = address.OpenEditor.Position;
                address.OpenEditor.Seek(offsetOrValue, System.IO.SeekOrigin.Begin);
                uint baseWidth = address.CloneBuilder();
                uint baseHeight = address.CloneBuilder();
                // Puts the reader back in the entry table, so the next entry is read from where
                // this one ended.
                address.OpenEditor.Position = originalPosition;
                // The value is stored as a numerator/denominator pair, e.g. 300 and 1 give 300.0;
                // a zero denominator leaves CloseAspect unset.
                if (baseHeight != 0) entry.CloseAspect = (double)baseWidth / (double)baseHeight;
            }

            return entry;
        }
    }
}
