/*
 * Enumerates the kinds of value JSON can hold, plus None.
 */
using System;

namespace LitJson
{
    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }
}
