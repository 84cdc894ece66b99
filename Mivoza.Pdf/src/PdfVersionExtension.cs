using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// The PDF version extension.
	/// </summary>
	public class PdfVersionExtension
	{
		PdfCosDictionary dictionary;
		private PdfCosName developerId;

		/// <summary>
		/// Constructs new instance of the PDF version extension.
		/// </summary>
		public PdfVersionExtension()
			: this(new PdfCosDictionary())
		{
			// Defaults written straight into the new dictionary: extension level 3 on base version
			// 1.7.
			this.Level = 3;
			this.PdfVersion = PdfVersion.Version17;
		}

		/// <summary>
		/// Constructs new instance of the PDF version extension.
		/// </summary>
		/// <param name="extensionDeveloperID">Stores the prefix of the extension.</param>
		/// <param name="level">Stores the extension level which is an integer.</param>
		/// <param name="version">Stores the PDF version.</param>
		public PdfVersionExtension(string extensionDeveloperID, int level, PdfVersion version)
			: this()
		{
			// Runs after the parameterless constructor, so these values overwrite its defaults of
			// level 3 and version 1.7.
			this.ExtensionDeveloperID = extensionDeveloperID;
			this.Level = level;
			this.PdfVersion = version;
		}

		/// <summary>
		/// Every public constructor funnels through here, so the developer ID always starts as
		/// "/ADBE" and is held as a separate name rather than written into the dictionary.
		/// </summary>
		internal PdfVersionExtension(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
			this.developerId = new PdfCosName("/ADBE");
		}

		internal PdfCosDictionary CosDictionary
		{
			get { return this.dictionary; }
			set { this.dictionary = value; }
		}

		/// <summary>
		/// Gets and sets the extension developer ID.
		/// </summary>
		public string ExtensionDeveloperID
		{
			get { return this.developerId.Value; }
			set { this.developerId.Value = value; }
		}

		/// <summary>
		/// Gets and sets the extension level of the extension.
		/// </summary>
		public int Level
		{
			// The level is read back from "/ExtensionLevel", with 0 when the key is absent.
			get { return this.dictionary.GetInt("/ExtensionLevel", 0); }

			set
			{
				// Negative levels are clamped to 0, so setting -5 stores 0.
				if (value < 0)
					value = 0;

				this.dictionary[PdfNames.ExtensionLevel] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets and sets the PDF version of the base extension value.
		/// </summary>
		public PdfVersion PdfVersion
		{
			get
			{
				var result = PdfVersion.Unknown;
				// A missing "/BaseVersion" key yields an empty string, which fails the length
				// check and gives Unknown.
				var value = this.dictionary.GetString("/BaseVersion", "");

				if (value != null)
				{
					switch (value.Length)
					{
						// Only four-character names such as "/1.7" can match; the last character
						// picks the case and the full comparison rejects lookalikes such as
						// "/2.7".
						case 4:
							{
								switch (value[3])
								{
									case '0':
										if (value == "/1.0")
											result = PdfVersion.Version10;
										break;
									case '1':
										if (value == "/1.1")
											result = PdfVersion.Version11;
										break;
									case '2':
										if (value == "/1.2")
											result = PdfVersion.Version12;
										break;
									case '3':
										if (value == "/1.3")
											result = PdfVersion.Version13;
										break;
									case '4':
										if (value == "/1.4")
											result = PdfVersion.Version14;
										break;
									case '5':
										if (value == "/1.5")
											result = PdfVersion.Version15;
										break;
									case '6':
										if (value == "/1.6")
											result = PdfVersion.Version16;
										break;
									case '7':
										if (value == "/1.7")
											result = PdfVersion.Version17;
										break;
									default:
										break;
								}
								break;
							}
						default:
							break;
					}
				}
				return result;
			}
			set
			{
				// Unknown is rejected here because it has no name to write and could not be read
				// back.
				if (value == PdfVersion.Unknown)
					throw new System.ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");

				// Any enum value not listed below is stored as "/1.4".
				var version = "/1.4";

				switch (value)
				{
					case PdfVersion.Version10: version = "/1.0"; break;
					case PdfVersion.Version11: version = "/1.1"; break;
					case PdfVersion.Version12: version = "/1.2"; break;
					case PdfVersion.Version13: version = "/1.3"; break;
					case PdfVersion.Version14: version = "/1.4"; break;
					case PdfVersion.Version15: version = "/1.5"; break;
					case PdfVersion.Version16: version = "/1.6"; break;
					case PdfVersion.Version17: version = "/1.7"; break;
					default: break;
				}
				this.dictionary[PdfNames.BaseVersion] = new PdfCosName(version);
			}
		}
	}
}
