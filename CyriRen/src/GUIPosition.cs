namespace CyriRen
{
    /// <summary>
    /// Undefined is 0, so a default value has no alignment. Center, Top_Center and the other
    /// underscored names are the same positions under a second spelling.
    /// </summary>
    public enum GUIPosition { Undefined = 0, Middle, Left, Right, Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight,
        Center = Middle, Top_Center = Top, Bottom_Center = Bottom, Top_Left = TopLeft, Top_Right = TopRight,
        Bottom_Left = BottomLeft, Bottom_Right = BottomRight }
}
