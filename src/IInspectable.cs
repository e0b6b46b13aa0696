/// <summary>
/// Marks a class that shows its own entries in the UxInspector.
/// </summary>
public interface IInspectable
{

}
