using System;

namespace CyriRen
{
    /// <summary>
    /// Start-up description of a GUI element. Text, TextSize, TextAlignment and Font apply only to
    /// text elements.
    /// </summary>
    public struct GUISettings
    {
        public string Name;
        public Texture Texture;
        public Vector Location;
        public Size Scale;
        public GUIPosition Position, Alignment;
        public string Parent;
        public Int16 Order;

        /// Only if it is a GUIText:
        public string Text;
        public Size TextSize;
        public GUIPosition TextAlignment;
        public string Font;

        /// The starting status of the Entity:
        public bool Hide, Disable;
    }
}
