/*
 * Returns every value of enum type T as a typed sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumUtil
{
    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }
}
