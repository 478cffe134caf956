/*
 * Append-only int list over an array that starts at 16 slots; Add returns each value's index, and
 * ToArray copies out only the filled slots.
 */
using System;

internal sealed class IntList
{
    private int[] m_List;
    private int m_Count;

    public int Count
    {
        get { return m_Count; }
    }

    public int this[int index]
    {
        get { return m_List[index]; }
    }

    public IntList()
    {
        m_List = new int[16];
    }

    public int Add(int value)
    {
        if (m_Count == m_List.Length)
        {
            // When full, doubles capacity, e.g. 16 to 32, keeping earlier entries.
            int[] copy = new int[m_Count*2];
            Array.Copy(m_List, 0, copy, 0, m_Count);
            m_List = copy;
        }
        m_List[m_Count] = value;
        return m_Count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[m_Count];
        Array.Copy(m_List, 0, result, 0, m_Count);
        return result;
    }
}
