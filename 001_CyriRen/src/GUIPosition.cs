namespace CyriRen
{
    /// <summary>
    /// Undefined is 0, so a default value has no alignment.
    /// </summary>
    public enum GUIPosition { Undefined = 0, Middle, Left, Right, Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }
}
