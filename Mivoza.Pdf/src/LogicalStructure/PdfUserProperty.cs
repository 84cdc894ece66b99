/*
 * Wraps one user property dictionary, reading and writing its N, V, F and H entries directly, so
 * each change lands in the dictionary that the owning collection keeps in its array.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfUserProperty
	{
		#region Constructors

		public PdfUserProperty()
		{
			this.cosDictionary = new PdfCosDictionary();
			// A new property starts with placeholder name and value strings, so N and V are
			// present from the start.
			this.cosDictionary[PdfNames.N] = new PdfCosString("NoName");
			this.cosDictionary[PdfNames.V] = new PdfCosString("No Value");
		}

		internal PdfUserProperty(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		#endregion Constructors

		#region Properties

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.cosDictionary;
			}
		}

		public string Name
		{
			get
			{
				return this.cosDictionary.GetKeyValueAsString(PdfNames.N, null);
			}
			set
			{
				// An empty name is rejected as well as null, both with ArgumentNullException.
				if (String.IsNullOrEmpty(value))
				{
					throw (new ArgumentNullException("Name cannot be null."));
				}
				this.cosDictionary[PdfNames.N] = new PdfCosString(value);
			}
		}

		public PdfCosObject Value
		{
			get
			{
				return this.cosDictionary[PdfNames.V];
			}
			set
			{
				if (value == null)
				{
					throw (new ArgumentNullException("Value cannot be null."));
				}
				this.cosDictionary[PdfNames.V] = value;
			}
		}

		public string FormattedValue
		{
			get
			{
				return this.cosDictionary.GetKeyValueAsString(PdfNames.F, null);
			}
			set
			{
				// A null value is written as null rather than wrapped in a PdfCosString.
				this.cosDictionary[PdfNames.F] = (value == null) ? null : new PdfCosString(value);
			}
		}

		public bool Hidden
		{
			get
			{
				// Reads false when H is absent or not a boolean.
				return this.cosDictionary.GetKeyValueAsBool(PdfNames.H, false);
			}
			set
			{
				this.cosDictionary[PdfNames.H] = new PdfCosBoolean(value);
			}
		}

		#endregion // Properties

		#region Fields

		private PdfCosDictionary cosDictionary;

		#endregion // Fields
	}
}
