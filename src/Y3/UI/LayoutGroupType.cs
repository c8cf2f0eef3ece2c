namespace Y3.UI
{
    /// <summary>The direction a scroll list lays its cells out in.</summary>
    public enum LayoutGroupType { Vertical, Horizontal }
}
