/*
 * Holds doubles in a growable array used as a double-ended stack. Values are pushed on top and
 * removed from either the top or the bottom, and an index counts up from the current bottom. Roll
 * rotates the topmost entries in place, and reading from an empty stack returns 0.0.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class OperandStack
    {
        private bool flag;

        private double[] items;

        private int top;

        private int bottom;

        internal OperandStack()
            : this(128)
        {
        }

        internal OperandStack(int capacity)
            : this(capacity, false)
        {
        }

        internal OperandStack(int capacity, bool flag)
        {
            this.items = new double[capacity];
            // With top at -1 and bottom at 0, Count starts at 0.
            top = -1;
            bottom = 0;
            this.flag = flag;
        }

        internal int Count => top - bottom + 1;

        internal void Push(double value)
        {
            // A full array grows by 128 slots, keeping the indices, so a push never fails for lack
            // of room.
            if (top + 1 >= items.Length)
            {
                var array = new double[items.Length + 128];
                Array.Copy(items, 0, array, 0, items.Length);
                items = array;
            }

            top++;
            items[top] = value;
        }

        internal double Peek()
        {
            if (Count == 0)
                return 0.0;
            return items[top];
        }

        internal double Pop()
        {
            if (Count == 0)
                return 0.0;
            var result = items[top];
            top--;
            // Once the stack empties, both ends reset, so space freed by CloseAspect is reused.
            if (Count == 0)
                Clear();
            return result;
        }

        internal double PopBottom()
        {
            // The slots below bottom are not reused until Clear resets both ends.
            if (Count == 0)
                return 0.0;
            var result = items[bottom];
            bottom++;
            if (Count == 0)
            {
                Clear();
            }

            return result;
        }

        internal void Clear()
        {
            top = -1;
            bottom = 0;
        }

        /// <summary>
        /// Position 0 is the bottom entry, the next one CloseAspect would return.
        /// </summary>
        internal double this[int index] => items[index + bottom];

        internal void Roll(int count, int shift)
        {
            // C# keeps the sign of the dividend in %, so count 3 with shift -4 becomes -1.
            if (count == 0 || shift == 0 || shift % count == 0)
                return;
            shift %= count;
            var array = new double[count];
            // With count 3 and entries a,b,c (c on top), shift 1 gives c,a,b and shift -1 gives
            // b,c,a.
            if (shift > 0)
            {
                var num = shift;
                for (var i = 0; i < count; i++)
                {
                    array[num] = this.items[top - count + 1 + i];
                    num++;
                    if (num >= array.Length)
                        num = 0;
                }
            }
            else
            {
                var num2 = array.Length + shift - 1;
                for (var j = count - 1; j >= 0; j--)
                {
                    array[num2] = this.items[top - (count - 1 - j)];
                    num2--;
                    if (num2 < 0)
                        num2 = array.Length - 1;
                }
            }

            // The rotated window overwrites the same top count slots it was read from.
            Array.Copy(array, 0, this.items, top - array.Length + 1, array.Length);
        }
    }
}
