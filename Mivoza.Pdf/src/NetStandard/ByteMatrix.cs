/*
 * Holds a width by height grid of signed bytes as one array per row, so every access is
 * cells[y][x]. Cells can be read, set, cleared to one value, exposed as the live row arrays, and
 * printed as text in which only 0 and 1 are shown.
 */
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents a matrix of cells. In function parameters below, <c>x</c> is the
    /// horizontal (or column) coordinate and <c>y</c> is the vertical (or row) coordinate.
    /// </summary>
    internal sealed class ByteMatrix
    {
        /// <summary>
        /// Rows indexed by y, each of length width; every cell starts at 0.
        /// </summary>
        private sbyte[][] cells;
        private int width;
        private int height;

        internal ByteMatrix(int width, int height)
        {
            this.cells = new sbyte[height][];
            for (int i = 0; i < height; i++)
                this.cells[i] = new sbyte[width];
            this.width = width;
            this.height = height;
        }

        internal int GetHeight()
        {
            return height;
        }

        internal int GetWidth()
        {
            return width;
        }

        internal sbyte Get(int x, int y)
        {
            return this.cells[y][x];
        }

        /// <summary>
        /// Returns the live rows, so changes made through them show up in Get.
        /// </summary>
        internal sbyte[][] GetArray()
        {
            return cells;
        }

        internal void Set(int x, int y, sbyte value)
        {
            this.cells[y][x] = value;
        }

        /// <summary>
        /// The int is cast to sbyte without a range check, so in the default unchecked context 255
        /// is stored as -1.
        /// </summary>
        internal void Set(int x, int y, int value)
        {
            this.cells[y][x] = (sbyte)value;
        }

        internal void Clear(sbyte value)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    this.cells[y][x] = value;
                }
            }
        }

        public string ToText()
        {
            StringBuilder result = new StringBuilder(2 * width * height + 2);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each cell takes two characters and each row ends with a newline; any value
                    // other than 0 or 1 prints as two spaces, so a row holding 1 and -1 becomes "
                    // 1", two spaces, then the newline.
                    switch (cells[y][x])
                    {
                        case 0:
                            result.Append(" 0");
                            break;
                        case 1:
                            result.Append(" 1");
                            break;
                        default:
                            result.Append("  ");
                            break;
                    }
                }
                result.Append('\n');
            }
            return result.ToString();
        }
    }
}
