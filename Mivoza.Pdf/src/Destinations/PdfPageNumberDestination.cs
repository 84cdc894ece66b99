namespace Mivoza.Pdf.Destinations
{
    using System;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Represents destination that places a page starting at top left 
    /// corner of the window and with the specified page number displayed as xref.
    /// </summary>
    public class PdfPageNumberDestination : PdfPageDestination
    {
        /// <summary>
        /// Creates a new instance of the PdfPageNumberDestination and initializes its properties to the default values.
        /// </summary>
        public PdfPageNumberDestination()
        {
            this.type = PdfDestinationType.PageNumberDestination;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPageNumberDestination class for the specified destination array.
        /// </summary>
        /// <param name="array">The destination array.</param>
        internal PdfPageNumberDestination(PdfCosArray array)
        {
            this.DestinationArray = array;
            this.type = PdfDestinationType.PageNumberDestination;
        }

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        public int PageNumber
        {
            get
            {
                // Slot 0 of the destination array holds the page number; the cast truncates any
                // fractional value.
                return (int)(this.DestinationArray[0] as PdfCosNumber).Value;
            }
            set
            {
                // Zero is accepted, so only negative numbers are refused.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("PageNumber", "PageNumber cannot be less than 0.");
                }

                PdfCosNumber pageNumber = this.DestinationArray[0] as PdfCosNumber;
                // When slot 0 holds no number object, one is created and stored there before the
                // value is assigned.
                if (pageNumber == null)
                {
                    pageNumber = new PdfCosNumber();
                    this.DestinationArray[0] = pageNumber;
                }

                // Writing through the existing object updates the destination array in place.
                pageNumber.Value = value;                
            }
        }
    }
}
