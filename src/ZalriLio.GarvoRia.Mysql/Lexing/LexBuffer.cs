using System.Collections;
using System.Collections.Generic;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Mysql.Lexing
{
    internal class LexBuffer
    {
        private readonly PeekableQueue<char> _chars;
        private int _column;
        private bool _first;
        private IEnumerator<char> _iter;
        private int _line;
        private int _offset;
        private char _prevChar;

        public LexBuffer(IEnumerator<char> charEnumerator)
        {
            _iter = charEnumerator;
            _chars = new PeekableQueue<char>();
            _first = true;
        }

        public ScriptPosition CurrentPosition => new ScriptPosition(_line, _column, _offset);

        public char Current { get; private set; }

        /// <summary>
        /// Index 0 is the character after Current, because MoveNext has already dequeued Current.
        /// Past the end, the queue is padded with '\0' entries.
        /// </summary>
        public char Peek(int lookAhead)
        {
            while (_chars.Count <= lookAhead)
            {
                _chars.Enqueue(NextChar());
            }

            return _chars.Peek(lookAhead);
        }

        public bool MoveNext()
        {
            // Current is '\0' before the first call as well, so _first keeps that call from being
            // treated as end of input.
            if (Current == '\0' && !_first)
            {
                return false;
            }

            _prevChar = Current;
            Current = (_chars.Count > 0) ? _chars.Dequeue() : NextChar();
            // Only real characters after the first one advance the position, so a finished buffer
            // keeps the position of its last character.
            if (Current != '\0' && !_first)
            {
                _offset++;

                if (IsNewLine(_prevChar, Current))
                {
                    _line++;
                    _column = 0;
                }
                else
                {
                    _column++;
                }
            }

            _first = false;
            return Current != '\0';
        }

        private char NextChar()
        {
            if (_iter.MoveNext())
            {
                return _iter.Current;
            }

            return '\0';
        }

        public static bool IsNewLine(char prevChar, char currentChar)
        {
            // '\r' followed by '\n' is deferred so that the pair counts as a single break, while a
            // lone '\r' or any '\n' counts as one.
            return prevChar == '\r' && currentChar != '\n' || prevChar == '\n';
        }

        public void Dispose()
        {
            _iter.Dispose();
        }
    }
    
    /// <summary>
    /// Count is kept separately because _head equals _tail both when the queue is empty and when it
    /// is full.
    /// </summary>
    public class PeekableQueue<T> : IEnumerable<T>
    {
        private const int DefaultInitialSize = 5;
        private int _head;

        private T[] _items;
        private int _tail;

        public PeekableQueue() : this(DefaultInitialSize)
        {
        }

        private PeekableQueue(int capacity)
        {
            _items = new T[capacity];
            Count = 0;
            _head = 0;
            _tail = 0;
        }

        public int Count { get; private set; }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0 ; i < Count ; i++)
            {
                yield return Peek(i);
            }
        }

        public void Add(T item)
        {
            Enqueue(item);
        }

        public T Dequeue()
        {
            if (Count == 0)
            {
                throw RgcAssertions.UnhandledException("The queue is empty".KnownSafe());
            }

            T item = _items[_head];
            _items[_head] = default(T);
            _head = ++_head % _items.Length;
            --Count;
            return item;
        }

        public void Enqueue(T newItem)
        {
            if (Count == _items.Length)
            {
                // Doubling before the write guarantees the slot at _tail is free.
                Resize(_items.Length * 2);
            }

            _items[_tail] = newItem;
            _tail = ++_tail % _items.Length;
            Count++;
        }

        public T Peek(int index = 0)
        {
            if (index >= Count)
            {
                throw RgcAssertions.UnhandledException($"There are not {index} items in the queue".KnownSafe());
            }

            return _items[(_head + index) % _items.Length];
        }

        private void Resize(int capacity)
        {
            T[] tempItems = new T[capacity];
            if (Count > 0)
            {
                // If _head < _tail, the items form one contiguous run. Otherwise they wrap, which
                // includes a full queue where _head equals _tail. For example, with capacity 5,
                // head 3, tail 1 and Count 3, slots 3 and 4 are copied first and then slot 0.
                if (_head < _tail)
                {
                    System.Array.Copy(_items, _head, tempItems, 0, Count);
                }
                else
                {
                    System.Array.Copy(_items, _head, tempItems, 0, _items.Length - _head);
                    System.Array.Copy(_items, 0, tempItems, _items.Length - _head, _tail);
                }
            }

            _items = tempItems;

            _head = 0;
            // After doubling, Count is below capacity, so the next free slot is at index Count.
            _tail = System.Math.Min(Count, capacity);
        }
    }
}
