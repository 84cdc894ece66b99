using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfUserProperties : PdfStructureElementAttribute
	{
		#region Constructors

		/// <summary>
		/// A new attribute object is marked with owner UserProperties and its P entry is bound to
		/// the collection's array, so adding properties updates the dictionary directly.
		/// </summary>
		public PdfUserProperties()
		{
			this.CosDictionary[PdfNames.O] = PdfNames.UserProperties;
			this.properties = new PdfUserPropertyCollection();
			this.CosDictionary[PdfNames.P] = this.properties.CosArray;
		}

		/// <summary>
		/// When read from a document, Properties is left null by this constructor.
		/// </summary>
		internal PdfUserProperties(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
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
