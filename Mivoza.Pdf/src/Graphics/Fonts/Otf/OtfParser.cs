using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// The tables a font is read with by default, and the lookup of installed fonts by name.
	/// </summary>
	internal static class OtfParser
	{
		/// <summary>
		/// Tags of the tables read from a font file: head, hhea, maxp, OS/2, hmtx, cmap, post,
		/// name, loca, glyf, kern, CFF, and the hinting tables cvt, fpgm, prep that go into an
		/// embedded subset unchanged.
		/// </summary>
		internal static readonly int[] DefaultTableTags = new int[]
		{
			0x68656164, 0x68686561, 0x6D617870, 0x4F532F32, 0x686D7478, 0x636D6170, 0x706F7374,
			0x6E616D65, 0x6C6F6361, 0x676C7966, 0x6B65726E, 0x43464620, 0x63767420, 0x6670676D,
			0x70726570
		};

		/// <summary>
		/// Opens an installed TrueType or OpenType font whose file name matches the font name
		/// ("/Arial,Bold" matches ArialBold.ttf or Arial-Bold.ttf); null when there is none.
		/// </summary>
		internal static Stream FindSystemFontStream(string fontName, int index)
		{
			string wanted = Normalize(fontName);
			if (wanted.Length == 0)
			{
				return null;
			}
			string[] folders = new string[]
			{
				Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
				"/usr/share/fonts",
				"/usr/local/share/fonts",
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
			};
			foreach (string folder in folders)
			{
				if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				{
					continue;
				}
				foreach (string file in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories))
				{
					string extension = Path.GetExtension(file).ToLowerInvariant();
					if ((extension == ".ttf" || extension == ".otf" || extension == ".ttc") &&
						Normalize(Path.GetFileNameWithoutExtension(file)) == wanted)
					{
						return new MemoryStream(File.ReadAllBytes(file));
					}
				}
			}
			return null;
		}

		private static string Normalize(string name)
		{
			if (name == null)
			{
				return "";
			}
			int tag = name.IndexOf('+');
			if (tag >= 0)
			{
				name = name.Substring(tag + 1);
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in name)
			{
				if (char.IsLetterOrDigit(c))
				{
					sb.Append(char.ToLowerInvariant(c));
				}
			}
			return sb.ToString();
		}
	}
}
