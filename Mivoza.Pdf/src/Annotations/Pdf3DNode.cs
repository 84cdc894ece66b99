using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D node.
    /// </summary>
    public class Pdf3DNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DNode"/> class.
        /// </summary>
        public Pdf3DNode()
        {
            this.CosDictionary = new PdfCosDictionaryContainer();
            // The setter clamps values to 0..1, so 100 is stored as 1.
            this.Opacity = 100;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DNode"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DNode(PdfCosDictionary dictionary)
        {
            this.CosDictionary = dictionary;
        }

        /// <summary>
        /// Gets or sets the node resource.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; set; }

        /// <summary>
        /// Gets or sets the node name.
        /// </summary>
        public string Name
        {
            // Returns null when /N is absent.
            get => this.CosDictionary.GetString("/N", null);

            set
            {
                // Null and empty names throw. Because of this, /N can never be cleared through
                // this property.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name", "Name cannot be null or empty.");
                }

                this.CosDictionary[PdfNames.N] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the node opacity. Ranges from 0 to 1.
        /// </summary>
        public double Opacity
        {
            // Reads 1 when /O is absent. The setter clamps the value to 0..1.
            get => this.CosDictionary.GetNumber("/O", 1);

            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 1)
                {
                    value = 1;
                }

                this.CosDictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets whether the node will be rendered and included in the node hierarchy returned when querying the 3D data programmatically.
        /// </summary>
        public bool Visible
        {
            // Reads true when /V is absent.
            get => this.CosDictionary.GetBool("/V", true);

            set => this.CosDictionary[PdfNames.V] = new PdfCosBoolean(value);
        }

        /// <summary>
        /// Gets or sets the 3D node view transformation matrix.
        /// </summary>
        public double[] Matrix
        {
            // Returns null when /M is absent or is not an array.
            get
            {
                double[] matrix = null;
                var matrixArray = this.CosDictionary[PdfNames.M] as PdfCosArray;
                if (matrixArray != null)
                {
                    matrix = matrixArray.GetDoubleArray();
                }

                return matrix;
            }

            set
            {
                if (value != null)
                {
                    // Requires exactly 12 values. Assigning null clears /M.
                    if (value.Length != 12)
                    {
                        throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 12 elements.");
                    }

                    var matrixArray = new PdfCosArray(value);
                    this.CosDictionary[PdfNames.M] = matrixArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.M] = null;
                }
            }
        }
    }
}
