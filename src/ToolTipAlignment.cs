/// <summary>
/// The side of the target a tooltip is shown on.
/// </summary>
public enum ToolTipAlignment
{
    Top,
    Bottom,
    Left,
    Right
}
