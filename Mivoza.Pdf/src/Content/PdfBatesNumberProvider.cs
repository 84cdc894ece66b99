/*
 * Builds Bates labels for pages from four settings held in fields. ToBatesXml writes those
 * settings into a Bates XML element. GetBatesNumber builds the label for one page: it adds the
 * zero-based page index to the start number, pads the result with zeros to the digit count, and
 * puts the prefix before it and the suffix after it.
 */
using System;
using System.Globalization;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Defines properties and methods which provide Bates number.
	/// </summary>
	public class PdfBatesNumberProvider
	{
		int startNumber;
		int numberOfDigits;
		string prefix;
		string suffix;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBatesNumberProvider"/> class.
		/// </summary>
		public PdfBatesNumberProvider()
		{
			startNumber = 1;
			numberOfDigits = 6;
			prefix = "";
			suffix = "";
		}

	
		/// <summary>
		/// Gets or sets the start number. Defines where a Bates number starts counting. (Default value: 1).
		/// </summary>
		public int StartNumber
		{
			get
			{
				return startNumber;
			}

			set
			{
				startNumber = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of digits.  Defines how many digits a Bates number is.  If this property is 
		/// set to 6, a Bates number will be 000001 instead of 1. (Default value: 6).
		/// </summary>
		public int NumberOfDigits
		{
			get
			{
				return numberOfDigits;
			}

			set
			{
				numberOfDigits = value;
			}
		}

		/// <summary>
		/// Gets or sets the prefix string to be added before a Bates number.
		/// </summary>
		public string Prefix
		{
			get
			{
				return prefix;
			}

			set
			{
				// A null value is stored as an empty string, so ToBatesXml and GetBatesNumber
				// never concatenate a null prefix or suffix.
				prefix = value ?? "";
			}
		}

		/// <summary>
		/// Gets or sets the suffix string to be added after a Bates number.
		/// </summary>
		public string Suffix
		{
			get
			{
				return suffix;
			}

			set
			{
				// Like Prefix, a null value becomes an empty string.
				suffix = value ?? "";
			}
		}

		internal string ToBatesXml()
		{
			// The invariant culture keeps the two numbers free of culture-specific formatting in
			// the attributes.
			return string.Format(CultureInfo.InvariantCulture, @"<Bates start=""{0}"" ndigits=""{1}"" prefix=""{2}"" suffix=""{3}""/>", startNumber, numberOfDigits, prefix, suffix);
		}

		/// <summary>
		/// Gets the Bates number that should be drawn on a given page according to the provided settings.
		/// </summary>
		/// <param name="pageIndex">The zero-based index of a page.</param>
		/// <returns>String that represents the Bates number that should appear on a given page.</returns>
		public virtual string GetBatesNumber(int pageIndex)
		{
			// PadLeft only adds zeros and never truncates. With start 1, six digits and page index
			// 4 the result is 000005, while a sum of 1234567 stays seven digits long.
			string result = string.Format(CultureInfo.InvariantCulture, "{0}", startNumber + pageIndex).PadLeft(numberOfDigits, '0');

			// With prefix ABC and suffix -X, page index 4 gives ABC000005-X.
			return prefix + result + suffix;
		}
	}
}
