using System;
using System.Collections.Generic;

/// <summary>
/// A fixed-size ring over a caller-supplied array, in which every slot counts as an element.
/// _startIndex marks logical element 0, and ElementAt maps logical to physical slots with a single
/// wrap. Insert pushes at the front and InsertBackwards appends at the back, and each overwrites
/// the element at the other end.
/// </summary>
public class CircularBuffer<T>
{
    private T[]     plainBuffer;
    private int     _startIndex;

    public CircularBuffer(T[] list)
    {
        plainBuffer = list;
        _startIndex = 0;
    }

    public int Capacity
    {
        get
        {
            return plainBuffer.Length;
        }
    }

    public T ElementAt(int index)
    {
        if (index >= plainBuffer.Length || index < 0)
        {
            throw new IndexOutOfRangeException();
        }

        // Both values are below Length, so their sum is under twice Length and one subtraction
        // wraps it: Length 4, start 3 and index 2 give 5, which becomes physical slot 1.
        index += _startIndex;

        if (index >= plainBuffer.Length)
        {
            index -= plainBuffer.Length;
        }

        return plainBuffer[index];
    }

    public T[] ToArray()
    {
        T[]     ret = new T[plainBuffer.Length];

        int     index;
        for( index = 0; index < plainBuffer.Length; ++index )
        {
            ret[index] = ElementAt( index );
        }

        return ret;
    }

    public List<T> ToList()
    {
        List<T>     ret = new List<T>();

        for (int i = 0; i < plainBuffer.Length; ++i)
        {
            ret.Add(ElementAt(i));
        }

        return ret;
    }

    public void Insert(T newItem)
    {
        if (_startIndex == 0)
        {
            // Stepping back makes the new item logical index 0 and overwrites what was the last
            // element, so the array must be non-empty.
            _startIndex = plainBuffer.Length - 1;
        }
        else
        {
            --_startIndex;
        }

        plainBuffer[_startIndex] = newItem;
    }

    public void InsertBackwards(T newItem)
    {
        // Writes at the current front and then advances, so this item becomes ElementAt(Capacity -
        // 1).
        plainBuffer[_startIndex] = newItem;

        if (_startIndex == (plainBuffer.Length - 1))
        {
            _startIndex = 0;
        }
        else
        {
            ++_startIndex;
        }
    }
}
