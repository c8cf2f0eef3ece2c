/// <summary>
/// The four edges are numbered 1 to 4, with None as 0.
/// </summary>
public enum UniWebViewTransitionEdge
{
    None = 0,
    Top = 1,
    Left = 2,
    Bottom = 3,
    Right = 4
}
