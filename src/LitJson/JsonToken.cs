/*
 * Enumerates JSON token kinds: object and array bounds, property names, numbers, strings, booleans
 * and null.
 */
using System;


namespace LitJson
{
    public enum JsonToken
    {
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,

        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Double,
        String,

        Boolean,
        Null
    }
}
