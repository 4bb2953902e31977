namespace VELRANEX.iOS.Xcode
{
  // A boolean value element in a property list.
  public class PlistElementBoolean : PlistElement
  {
    public bool value;

    /// <summary>
    /// Stores the flag unchanged; the field stays writable afterwards.
    /// </summary>
    public PlistElementBoolean(bool v)
    {
      value = v;
    }
  }
}
