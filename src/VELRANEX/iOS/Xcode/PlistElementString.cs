namespace VELRANEX.iOS.Xcode
{
  // A string value element in a property list.
  public class PlistElementString : PlistElement
  {
    public string value;

    /// <summary>
    /// Stores the argument as given; a null string stays null.
    /// </summary>
    public PlistElementString(string v)
    {
      value = v;
    }
  }
}
