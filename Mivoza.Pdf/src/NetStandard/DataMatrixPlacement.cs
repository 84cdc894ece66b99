/*
 * Computes where each codeword bit sits in a DataMatrix data region of the given rows and columns.
 * CreatePlacement walks the grid in alternating up-right and down-left diagonals. It places an
 * eight-module shape at each free cell it reaches, and one of four corner shapes when the walk
 * hits particular edge positions. All shapes go through PlaceModule, which wraps out-of-range
 * coordinates to the opposite edge. The returned array is row-major, and each cell holds 10 times
 * the codeword number, counted from 1, plus the bit number from 1 to 8.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    class DataMatrixPlacement
    {
        private int columns;
        private int rows;
        /// <summary>
        /// Row-major, rows times columns; zero marks a cell not yet assigned, which the diagonal
        /// walks test before placing a shape.
        /// </summary>
        private int[] concurrencyMarkersTable;

        internal DataMatrixPlacement()
        {
        }

        private void PlaceModule(int row, int column, int value, int encoding)
        {
            // Negative coordinates wrap around: with 12 rows, row -1 becomes 11 and the column
            // shifts by 4 - (16 % 8) = 4.
            if (row < 0)
            {
                row += this.rows;
                column = column + 4 - ((this.rows + 4) % 8);
            }
            if (column < 0)
            {
                column += this.columns;
                row = row + 4 - ((this.columns + 4) % 8);
            }
            // Example: bit 3 of codeword 7 is stored as 73.
            this.concurrencyMarkersTable[(row * this.columns) + column] = (10 * value) + encoding;
        }
        private void PlaceUtah(int row, int column, int value)
        {
            // The shape's bottom-right module is (row, column); bits 1 to 8 run from two rows up
            // and two columns left toward that corner, and cells above or left of the grid are
            // wrapped by PlaceModule.
            this.PlaceModule(row - 2, column - 2, value, 1);
            this.PlaceModule(row - 2, column - 1, value, 2);
            this.PlaceModule(row - 1, column - 2, value, 3);
            this.PlaceModule(row - 1, column - 1, value, 4);
            this.PlaceModule(row - 1, column, value, 5);
            this.PlaceModule(row, column - 2, value, 6);
            this.PlaceModule(row, column - 1, value, 7);
            this.PlaceModule(row, column, value, 8);
        }
        private void PlaceCornerA(int value)
        {
            this.PlaceModule(this.rows - 1, 0, value, 1);
            this.PlaceModule(this.rows - 1, 1, value, 2);
            this.PlaceModule(this.rows - 1, 2, value, 3);
            this.PlaceModule(0, this.columns - 2, value, 4);
            this.PlaceModule(0, this.columns - 1, value, 5);
            this.PlaceModule(1, this.columns - 1, value, 6);
            this.PlaceModule(2, this.columns - 1, value, 7);
            this.PlaceModule(3, this.columns - 1, value, 8);
        }
        private void PlaceCornerB(int value)
        {
            this.PlaceModule(this.rows - 3, 0, value, 1);
            this.PlaceModule(this.rows - 2, 0, value, 2);
            this.PlaceModule(this.rows - 1, 0, value, 3);
            this.PlaceModule(0, this.columns - 4, value, 4);
            this.PlaceModule(0, this.columns - 3, value, 5);
            this.PlaceModule(0, this.columns - 2, value, 6);
            this.PlaceModule(0, this.columns - 1, value, 7);
            this.PlaceModule(1, this.columns - 1, value, 8);
        }
        private void PlaceCornerC(int value)
        {
            this.PlaceModule(this.rows - 3, 0, value, 1);
            this.PlaceModule(this.rows - 2, 0, value, 2);
            this.PlaceModule(this.rows - 1, 0, value, 3);
            this.PlaceModule(0, this.columns - 2, value, 4);
            this.PlaceModule(0, this.columns - 1, value, 5);
            this.PlaceModule(1, this.columns - 1, value, 6);
            this.PlaceModule(2, this.columns - 1, value, 7);
            this.PlaceModule(3, this.columns - 1, value, 8);
        }
        private void PlaceCornerD(int value)
        {
            this.PlaceModule(this.rows - 1, 0, value, 1);
            this.PlaceModule(this.rows - 1, this.columns - 1, value, 2);
            this.PlaceModule(0, this.columns - 3, value, 3);
            this.PlaceModule(0, this.columns - 2, value, 4);
            this.PlaceModule(0, this.columns - 1, value, 5);
            this.PlaceModule(1, this.columns - 3, value, 6);
            this.PlaceModule(1, this.columns - 2, value, 7);
            this.PlaceModule(1, this.columns - 1, value, 8);
        }

        internal int[] CreatePlacement(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;
            this.concurrencyMarkersTable = new int[rows * columns];

            // initialize all markers as unavailable
            int row = 0, column;
            for (; row < rows; row++)
            {
                for (column = 0; column < columns; column++)
                    this.concurrencyMarkersTable[(row * columns) + column] = 0;
            }

            int value = 1;
            // The walk always starts at row 4, column 0, with codeword 1.
            row = 4;
            column = 0;

            do
            {
                if (row == rows && column == 0)
                { PlaceCornerA(value); ++value; }
                // The conditions for corners B and C exclude each other: columns % 8 == 4 means
                // columns is a multiple of 4, which B requires it not to be.
                if (row == rows - 2 && column == 0 && (columns % 4) != 0)
                { PlaceCornerB(value); ++value; }
                if (row == rows - 2 && column == 0 && (columns % 8) == 4)
                { PlaceCornerC(value); ++value; }
                if (row == rows + 4 && column == 2 && (columns % 8) == 0)
                { PlaceCornerD(value); ++value; }

                // Up diagonal
                do
                {
                    if (row < rows && column >= 0 && concurrencyMarkersTable[(row * columns) + column] == 0)
                    { PlaceUtah(row, column, value); ++value; }
                    row -= 2;
                    column += 2;
                }
                while (row >= 0 && column < columns);

                //shift to down diagonal
                ++row;
                // Together with the row step just before, this moves from the cell past the end of
                // the up diagonal to the start of the down diagonal, one row down and three
                // columns right.
                column += 3;

                // Down diagonal
                do
                {
                    if (row >= 0 && column < columns && concurrencyMarkersTable[(row * columns) + column] == 0)
                    { PlaceUtah(row, column, value); ++value; }
                    row += 2;
                    column = column - 2;
                }
                while (row < rows && column >= 0);

                // shift to next diagonal
                row += 3;
                // The outer walk ends only when the position is past both the last row and the
                // last column.
                ++column;
            }
            while (row < rows || column < columns);

            // if not all cells were filled than fill right bottom corner
            if (this.concurrencyMarkersTable[rows * columns - 1] == 0)
            {
                // Marks the bottom-right cell and the cell at row rows - 2, column columns - 2
                // with the raw value 1; for a 10 by 10 grid these are indexes 99 and 88.
                this.concurrencyMarkersTable[rows * columns - 1] = 1;
                this.concurrencyMarkersTable[rows * columns - columns - 2] = 1;
            }

            return this.concurrencyMarkersTable;
        }
    }
}
