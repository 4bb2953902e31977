namespace VELRANEX.iOS.Xcode
{
  // The base of every element in a property list.
  public abstract class PlistElement
  {
  }
}
