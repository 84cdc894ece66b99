/*
 * Represents a structure element attribute whose owner is UserProperties, keeping its user
 * properties in a collection bound to the P array of the attribute dictionary. Both constructors
 * make sure P holds an array and wrap that same array, so editing Properties edits the dictionary.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfUserProperties : PdfStructureElementAttribute
	{
		#region Constructors

		public PdfUserProperties()
		{
			this.CosDictionary[PdfNames.O] = PdfNames.UserProperties;
			this.properties = new PdfUserPropertyCollection();
			// The collection's own array object goes under P, so properties added later show up
			// there with no extra step.
			this.CosDictionary[PdfNames.P] = this.properties.CosArray;
		}

		/// <summary>
		/// When read from a document, Properties lists the entries of the P array, and adding
		/// properties updates that array.
		/// </summary>
		internal PdfUserProperties(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
			PdfCosArray propertiesArray = cosDictionary[PdfNames.P] as PdfCosArray;
			if (propertiesArray == null)
			{
				propertiesArray = new PdfCosArray();
				cosDictionary[PdfNames.P] = propertiesArray;
			}
			this.properties = new PdfUserPropertyCollection(propertiesArray);
		}

		#endregion // Constructors

		#region Properties

		public PdfUserPropertyCollection Properties
		{
			get
			{
				return this.properties;
			}
		}

		#endregion // Properties

		#region Fields

		private PdfUserPropertyCollection properties;

		#endregion // Fields
	}
}
