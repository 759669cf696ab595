/*
 * Ordered list of Color values, stored in an ArrayList, that serves as a ColorCollection.
 * Enumeration, the integer indexer, removal and the name search all use the same list. Duplicates
 * are allowed. The string indexer does not look in the list; it builds a colour from the name.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Wellanix.Controls.ColorPicker
{
    public class CustomColorCollection : ColorCollection, IEnumerable
    {
        //      INTERNAL STORAGE
        private ArrayList m_Array;

        //      ISTRUCTOR(S)
        public CustomColorCollection()
        {
            m_Array = new ArrayList();
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return m_Array.GetEnumerator();
        }

        #endregion

        //      PUBLIC PROPERTIES
        public int Count
        {
            get
            {
                return m_Array.Count;
            }
        }

        public Color this [int iColor]
        {
            get
            {
                // An index out of range throws from the ArrayList.
                return (Color)m_Array[iColor];
            }
        }

        public Color this [string szColor]
        {
            get
            {
                // An empty name throws ArgumentNullException, and a null name fails on Length
                // before that.
                if(szColor.Length == 0)
                {
                    throw new ArgumentNullException();
                }
                return Color.FromName(szColor);
            }
        }

        //      PUBLIC METHOD(S)
        public void Add(Color color)
        {
            m_Array.Add(color);
        }

        public void Remove(Color color)
        {
            // Removes only the first equal entry and does nothing if none matches.
            m_Array.Remove(color);
        }

        public void RemoveAt(int index)
        {
            // Checks the range itself so an out-of-range index throws before the list is touched.
            if(index<0 || index >= m_Array.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            m_Array.RemoveAt(index);
        }

        public int IndexOf(string ColorName)
        {
            for(int i = 0; i < m_Array.Count; i++)
            {
                // Names are compared case-sensitively and the first match wins. The result is -1
                // when none match, which ColorPicker's SelectedText setter treats as no change.
                if(((Color)m_Array[i]).Name == ColorName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
