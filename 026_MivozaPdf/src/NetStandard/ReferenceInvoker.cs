using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ReferenceInvoker : OtfChainingContextSubstitution
	{
		private ImageSet childWindow;

		private ImageType[][] messageCount;

		internal ReferenceInvoker()
		{
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			List<ushort> glyphs = new List<ushort>((int)address.Length);
			for (int i = 0; i < (int)address.Length; i++)
			{
				bool substituted = false;
				int coverageIndex = this.childWindow.AllocateMemory(address[i]);
				if (coverageIndex != -1 && coverageIndex < (int)this.messageCount.Length && this.messageCount[coverageIndex] != null)
				{
					ImageType[] rules = this.messageCount[coverageIndex];
					int ruleIndex = 0;
					while (ruleIndex < (int)rules.Length)
					{
						ImageType imageType = rules[ruleIndex];
						int matched = 0;
						int glyphIndex = i + 1;
						while (glyphIndex < (int)address.Length && matched < (int)imageType.UpdateView.Length)
						{
							if (address[glyphIndex] != imageType.UpdateView[matched])
							{
								break;
							}
							glyphIndex++;
							matched++;
						}
						if (matched == (int)imageType.UpdateView.Length)
						{
							matched = 0;
							glyphIndex = i - 1;
							while (glyphIndex >= 0 && matched < (int)imageType.CleanConfig.Length)
							{
								if (address[glyphIndex] != imageType.CleanConfig[matched])
								{
									break;
								}
								glyphIndex--;
								matched++;
							}
							if (matched == (int)imageType.CleanConfig.Length)
							{
								matched = 0;
								glyphIndex = i + (int)imageType.UpdateView.Length + 1;
								while (glyphIndex < (int)address.Length && matched < (int)imageType.FindServer.Length)
								{
									if (address[glyphIndex] != imageType.FindServer[matched])
									{
										break;
									}
									glyphIndex++;
									matched++;
								}
								if (matched == (int)imageType.FindServer.Length)
								{
									ushort[] records = imageType.ProcessServer;
									ushort[] sequence = new ushort[(int)imageType.UpdateView.Length + 1];
									sequence[0] = address[i];
									imageType.UpdateView.CopyTo(sequence, 1);
									for (matched = 0; matched < (int)records.Length; matched = matched + 2)
									{
										ushort sequenceIndex = records[matched];
										ushort lookupIndex = records[matched + 1];
										if (sequenceIndex <= (int)imageType.UpdateView.Length)
										{
											sequence[sequenceIndex] = this.SubstituteGlyph(lookupIndex, sequence[sequenceIndex]);
										}
									}
									glyphs.AddRange(sequence);
									substituted = true;
									i = i + (int)imageType.UpdateView.Length;
									break;
								}
							}
						}
						ruleIndex++;
					}
				}
				if (!substituted)
				{
					glyphs.Add(address[i]);
				}
			}
			return glyphs.ToArray();
		}

		public override string GetLookupName()
		{
			return "Chaining context lookup - format 1";
		}

		private ushort SubstituteGlyph(ushort lookupIndex, ushort glyph)
		{
			System.Collections.ICollection lookups = this.OwnerTable.FreeDialog.Lookups as System.Collections.ICollection;
			if (lookups != null && lookupIndex >= lookups.Count)
			{
				return glyph;
			}
			MethodLayout lookup = this.OwnerTable.FreeDialog.Lookups[lookupIndex] as MethodLayout;
			return lookup != null ? (ushort)lookup.DisposeBookmark(glyph) : glyph;
		}

		internal static ReferenceInvoker InsertStream(Stream address)
		{
			long position = address.Position;
			ReferenceInvoker referenceInvoker = new ReferenceInvoker();
			referenceInvoker.subtableFormat = OtfTable.PublishDevice(address, ref referenceInvoker.isValid);
			ushort coverageOffset = OtfTable.PublishDevice(address, ref referenceInvoker.isValid);
			ushort ruleSetCount = OtfTable.PublishDevice(address, ref referenceInvoker.isValid);
			ushort[] ruleSetOffsets = new ushort[ruleSetCount];
			OtfTable.DisposeMethod(address, ruleSetOffsets, ref referenceInvoker.isValid);
			if (coverageOffset > 0)
			{
				address.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				referenceInvoker.childWindow = ImageSet.InsertServer(address);
			}
			referenceInvoker.messageCount = new ImageType[(int)ruleSetCount][];
			for (int i = 0; i < ruleSetCount; i++)
			{
				if (ruleSetOffsets[i] != 0)
				{
					address.Seek(position + (long)((ulong)ruleSetOffsets[i]), SeekOrigin.Begin);
					ushort ruleCount = OtfTable.PublishDevice(address, ref referenceInvoker.isValid);
					ushort[] ruleOffsets = new ushort[ruleCount];
					OtfTable.DisposeMethod(address, ruleOffsets, ref referenceInvoker.isValid);
					referenceInvoker.messageCount[i] = new ImageType[ruleCount];
					for (int j = 0; j < ruleCount; j++)
					{
						address.Seek(position + (long)((ulong)ruleSetOffsets[i]) + (long)((ulong)ruleOffsets[j]), SeekOrigin.Begin);
						referenceInvoker.messageCount[i][j] = ImageType.InsertServer(address);
					}
				}
			}
			return referenceInvoker;
		}
	}
}
