/*
 * Keeps a last-seen copy of a value and calls a setter whenever a polled getter reports something
 * different. The non-generic base lets values of different types share one list that is polled
 * through Test.
 */
using System;

namespace alteNex
{
    public abstract class CachedData
    {
        public abstract bool Test();

        public static Func<T, T, bool> DefaultEquals<T>() where T : System.IEquatable<T>
        {
            return (arg1, arg2) =>
            {
                return arg1.Equals(arg2);
            };
        }
    }

    public class CachedData<T> : CachedData
    {
        public CachedData(Func<T> getter, Action<T> setter, Func<T, T, bool> equals)
        {
            if (getter == null || setter == null || equals == null)
                throw new InvalidOperationException("CachedData must specify non null functions");
            getFunc = getter;
            setFunc = setter;
            equalFunc = equals;
            // The constructor reads once and writes straight away, so the target starts in sync
            // with the source.
            value = getFunc();
            setFunc(value);
        }
        /// <summary>
        /// Returns true when unchanged. Example: a position moving from (0,0,0) to (1,0,0) calls
        /// the setter with (1,0,0) and returns false.
        /// </summary>
        public override bool Test()
        {
            bool bSame = equalFunc(value, getFunc());
            value = getFunc();
            if (!bSame)
                setFunc(value);
            return bSame;
        }
        Func<T> getFunc;
        Action<T> setFunc;
        Func<T, T, bool> equalFunc;
        T value;
    }
}
