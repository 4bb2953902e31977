namespace VELRANEX.iOS.Xcode
{
  // An integer value element in a property list.
  public class PlistElementInteger : PlistElement
  {
    public int value;

    /// <summary>
    /// Stores any int unchanged, including zero and negative values.
    /// </summary>
    public PlistElementInteger(int v)
    {
      value = v;
    }
  }
}
