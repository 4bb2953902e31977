/*
 * Delegates that convert an input into another value, untyped internally, generic publicly.
 */
namespace LitJson
{
    internal delegate object ImporterFunc (object input);
    public  delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
