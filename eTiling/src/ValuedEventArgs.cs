/*
 * Event arguments that carry one value of type T, set by the constructor and then read-only.
 */
using System;

namespace eTiling
{
    class ValuedEventArgs<T> : EventArgs
    {
        private readonly T val;

        public ValuedEventArgs(T _val)
        {
            val = _val;
        }
        public T Value { get { return val; } }
    }
}
