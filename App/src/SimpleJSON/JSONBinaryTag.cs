/*
 * Defines numeric tags 1 through 7 for SimpleJSON node kinds: arrays, classes and typed values.
 */
using System;
using Thread = System.Threading.Thread;
using UnityEngine;

namespace SimpleJSON
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
