/*
 * Two plain holders: ClsRange keeps a range number with its peak both as a number and as text, and
 * ClsParam<T> keeps an index and a name with a value of any type; both are filled by their
 * constructors and stay settable afterwards.
 */
using System;

namespace PowerLink
{
    public class ClsRange
    {
        // Backing fields for PROPERTIES
        private int _RangeNo;
        private double _PeakValue;
        private string _PeakString;

        // Set of Properties
        public int RangeNo { get { return _RangeNo; } set { _RangeNo = value; } }
        public double PeakValue { get { return _PeakValue; } set { _PeakValue = value; } }
        public string PeakString { get { return _PeakString; } set { _PeakString = value; } }

        /// <summary>
        /// Stores the arguments as given; nothing ties str to peak, so the text and number may
        /// disagree.
        /// </summary>
        public ClsRange(int range, double peak, string str)
        {
            _RangeNo = range;
            _PeakValue = peak;
            _PeakString = str;
        }

    }

    public class ClsParam<T>
    {
        // Backing fields for PROPERTIES
        private int _Idx;
        private T _Type;
        private string _Name;

        // Set of Properties
        public int Idx { get { return _Idx; } set { _Idx = value; } }
        public T Type { get { return _Type; } set { _Type = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// T has no constraint, so type may be null when T is a reference type.
        /// </summary>
        public ClsParam(int idx, T type, string str)
        {
            _Idx = idx;
            _Type = type;
            _Name = str;
        }

    }

}
