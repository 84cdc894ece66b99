using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Chaining context subtable in which every backtrack, input and lookahead position has its own
	/// coverage table.
	/// </summary>
	internal class BitmapSettings : BitmapList
	{
		private ImageSet[] category;

		private ImageSet[] logDisposed;

		private ImageSet[] messageLength;

		private ushort[] generatorEnabled;

		internal BitmapSettings()
		{
		}

		/// <summary>
		/// Scans left to right. The input coverages must match forward from i. The backtrack
		/// coverages match backward from i-1, with the first entry nearest. The lookahead coverages
		/// match from just past the input run. On a full match the input run is emitted with its
		/// lookup records applied; otherwise the glyph is copied unchanged.
		/// </summary>
		internal override ushort[] CloneDevice(params ushort[] address)
		{
			List<ushort> glyphs = new List<ushort>((int)address.Length);
			for (int i = 0; i < (int)address.Length; i++)
			{
				bool substituted = false;
				int matched = 0;
				int glyphIndex = i;
				while (glyphIndex < (int)address.Length && matched < (int)this.logDisposed.Length)
				{
					if (this.logDisposed[matched].AllocateMemory(address[glyphIndex]) == -1)
					{
						break;
					}
					glyphIndex++;
					matched++;
				}
				// Requiring matched > 0 means an empty input list never matches.
				if (matched > 0 && matched == (int)this.logDisposed.Length)
				{
					matched = 0;
					glyphIndex = i - 1;
					while (glyphIndex >= 0 && matched < (int)this.category.Length)
					{
						if (this.category[matched].AllocateMemory(address[glyphIndex]) == -1)
						{
							break;
						}
						glyphIndex--;
						matched++;
					}
					if (matched == (int)this.category.Length)
					{
						matched = 0;
						// Lookahead begins right after the input run; for example, input length 2
						// at i=5 starts at 7.
						glyphIndex = i + (int)this.logDisposed.Length;
						while (glyphIndex < (int)address.Length && matched < (int)this.messageLength.Length)
						{
							if (this.messageLength[matched].AllocateMemory(address[glyphIndex]) == -1)
							{
								break;
							}
							glyphIndex++;
							matched++;
						}
						if (matched == (int)this.messageLength.Length)
						{
							matched = 0;
							ushort[] sequence = new ushort[(int)this.logDisposed.Length];
							for (int s = 0; s < sequence.Length; s++)
							{
								sequence[s] = address[i + s];
							}
							while (matched < (int)this.generatorEnabled.Length)
							{
								ushort sequenceIndex = this.generatorEnabled[matched];
								ushort lookupIndex = this.generatorEnabled[matched + 1];
								// Records whose sequence index lies outside the input run leave
								// the sequence untouched.
								if (sequenceIndex < (int)this.logDisposed.Length && i + sequenceIndex < (int)address.Length)
								{
									ushort glyph = sequence[sequenceIndex];
									glyph = this.SubstituteGlyph(lookupIndex, glyph);
									sequence[sequenceIndex] = glyph;
								}
								matched = matched + 2;
							}
							glyphs.AddRange(sequence);
							substituted = true;
							// Minus one because the for loop adds one; for example, input length 3
							// at i=4 resumes at 7.
							i = i + (int)this.logDisposed.Length - 1;
						}
					}
				}
				if (!substituted)
				{
					glyphs.Add(address[i]);
				}
			}
			return glyphs.ToArray();
		}

		public override string DisablePlugin()
		{
			return "Chaining context lookup - format 3";
		}

		/// <summary>
		/// An out-of-range index into a collection, or an entry that is not a MethodLayout, returns
		/// the glyph unchanged.
		/// </summary>
		private ushort SubstituteGlyph(ushort lookupIndex, ushort glyph)
		{
			System.Collections.ICollection lookups = this.InsertAssistant.FreeDialog.RegisterServer as System.Collections.ICollection;
			if (lookups != null && lookupIndex >= lookups.Count)
			{
				return glyph;
			}
			MethodLayout lookup = this.InsertAssistant.FreeDialog.RegisterServer[lookupIndex] as MethodLayout;
			return lookup != null ? (ushort)lookup.DisposeBookmark(glyph) : glyph;
		}

		/// <summary>
		/// All offsets are relative to the subtable start held in position. Every count and offset
		/// array is read before any seek, because seeking leaves the header. A zero offset leaves
		/// that coverage entry null.
		/// </summary>
		internal static BitmapSettings FindSolution(Stream address)
		{
			long position = address.Position;
			BitmapSettings bitmapSetting = new BitmapSettings();
			bitmapSetting.pathToken = OtfTable.PublishDevice(address, ref bitmapSetting.isValid);
			ushort backtrackCount = OtfTable.PublishDevice(address, ref bitmapSetting.isValid);
			ushort[] backtrackOffsets = new ushort[backtrackCount];
			OtfTable.DisposeMethod(address, backtrackOffsets, ref bitmapSetting.isValid);
			bitmapSetting.category = new ImageSet[backtrackCount];
			ushort inputCount = OtfTable.PublishDevice(address, ref bitmapSetting.isValid);
			ushort[] inputOffsets = new ushort[inputCount];
			OtfTable.DisposeMethod(address, inputOffsets, ref bitmapSetting.isValid);
			bitmapSetting.logDisposed = new ImageSet[inputCount];
			ushort lookaheadCount = OtfTable.PublishDevice(address, ref bitmapSetting.isValid);
			ushort[] lookaheadOffsets = new ushort[lookaheadCount];
			OtfTable.DisposeMethod(address, lookaheadOffsets, ref bitmapSetting.isValid);
			bitmapSetting.messageLength = new ImageSet[lookaheadCount];
			ushort recordCount = OtfTable.PublishDevice(address, ref bitmapSetting.isValid);
			// Each lookup record is two words, a sequence index and a lookup index, so a count of
			// 3 reads 6 values.
			bitmapSetting.generatorEnabled = new ushort[recordCount * 2];
			OtfTable.DisposeMethod(address, bitmapSetting.generatorEnabled, ref bitmapSetting.isValid);
			for (int i = 0; i < (int)backtrackCount; i++)
			{
				if (backtrackOffsets[i] > 0)
				{
					address.Seek(position + (long)((ulong)backtrackOffsets[i]), SeekOrigin.Begin);
					bitmapSetting.category[i] = ImageSet.InsertServer(address);
				}
			}
			for (int j = 0; j < (int)inputCount; j++)
			{
				if (inputOffsets[j] > 0)
				{
					address.Seek(position + (long)((ulong)inputOffsets[j]), SeekOrigin.Begin);
					bitmapSetting.logDisposed[j] = ImageSet.InsertServer(address);
				}
			}
			for (int k = 0; k < (int)lookaheadCount; k++)
			{
				if (lookaheadOffsets[k] > 0)
				{
					long newPosition = address.Seek(position + (long)((ulong)lookaheadOffsets[k]), SeekOrigin.Begin);
					bitmapSetting.messageLength[k] = ImageSet.InsertServer(address);
				}
			}
			return bitmapSetting;
		}
	}
}
