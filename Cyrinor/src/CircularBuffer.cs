/*
 * Keeps at most size of the most recent items in a Queue. Add drops the oldest item once the queue
 * is full, Read removes and returns the oldest, and Peek returns it without removing it. Read and
 * Peek on an empty buffer throw InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinor
{
    public class CircularBuffer<T>
    {
        private int _size;
        private Queue<T> _queue;

        public CircularBuffer(int size)
        {
            _queue = new Queue<T>(size);
            _size = size;
        }

        public void Add(T obj)
        {
            if (_queue.Count == _size)
            {
                _queue.Dequeue();
                _queue.Enqueue(obj);
            }
            else
            {
                _queue.Enqueue(obj);
            }
        }

        public T Read()
        {
            return _queue.Dequeue();
        }

        public T Peek()
        {
            return _queue.Peek();
        }

        public Int32 Count()
        {
            return _queue.Count();
        }
    }
}
