/*
 * Fixed-length ring of slots with a write cursor and a read cursor that each wrap modulo the
 * length. Add overwrites the oldest slot once the ring is full. Read walks the slots in order
 * without checking what was written, so an unwritten slot gives default(T), and Count returns the
 * capacity.
 */
namespace Cyrinor
{
    public class CircularBufferNew<T>
    {
        private T[] buffer;
        private int nextFree;
        private int readCursor;

        // Create an empty circular buffer
        public CircularBufferNew(int length)
        {
            buffer = new T[length];
            nextFree = 0;
        }

        public void Add(T o)
        {
            buffer[nextFree] = o;
            nextFree = (nextFree + 1) % buffer.Length;
        }

        public T Read()
        {
            T tmp = buffer[readCursor];
            readCursor = (readCursor + 1) % buffer.Length;
            return tmp;
        }

        public int Count()
        {
            return buffer.Length;
        }
    }
}
