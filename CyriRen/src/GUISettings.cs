using System;

namespace CyriRen
{
    /// <summary>
    /// Start-up description of a GUI element. Text, TextSize, TextAlignment and Font apply only to
    /// text elements. Empty, Middle and 0 mean "not set".
    /// </summary>
    public class GUISettings
    {
        public string Name;
        public Texture Texture;
        public Vector Location;
        public Size Scale;
        public GUIPosition Position = GUIPosition.Middle, Alignment = GUIPosition.Middle;
        public string Parent;
        public Int16 Order;

        /// Only if it is a GUIText:
        public string Text;
        public Size TextSize;
        public GUIPosition TextAlignment = GUIPosition.Middle;
        public string Font;

        /// The starting status of the Entity:
        public bool Hide, Disable;

        /// <summary>
        /// Applies the setter to these settings and returns them, so calls can be chained.
        /// </summary>
        public GUISettings Set(Action<GUISettings> Setter)
        {
            Setter(this);
            return this;
        }
    }
}
