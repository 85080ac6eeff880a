/*
 * Lays out and draws a single line of text as one sprite per character. SetText fetches each
 * glyph, places the glyph centres left to right, and cuts the text where the next glyph would pass
 * the element's local width. It then shifts every position for the alignment and records the
 * edges. Font, text-size and alignment commands re-run SetText on the current text, so Draw only
 * adds the cached glyphs at Location plus each offset.
 */
using System;

namespace CyriRen
{
    public class GUIText : GUIEntity
    {
        private GUIPosition TextAlignment = GUIPosition.Middle;
        private string Text;
        private string FontName;
        private Size TextSize;
        private FontGlyph[] Glyphs;
        /// <summary>
        /// Glyph centres relative to Location. Their X values are shifted after layout by the
        /// alignment offset.
        /// </summary>
        private Vector[] CharLocation;
        private double RightEdge, LeftEdge;
        /// <summary>
        /// A value of 0 or less means no limit. Setting it by Command does not re-lay the current
        /// text.
        /// </summary>
        private int Max;

        public override void Deploy()
        {
            base.Deploy();
        }

        private void SetFont(String _FontName)
        {
            FontName = _FontName;
            SetText(Text);
        }

        public override void Draw(SpriteCache Cache)
        {
            if (!this.Visible || Text == null || Text == "")
                return;
            // Text.Length can be below the arrays' length after a width cut, so only the glyphs
            // that fit are drawn.
            for (int i = 0; i < Text.Length; i++)
            {
                Cache.AddGUISprite(ref Glyphs[i].Texture, Location + CharLocation[i], TextSize);
            }
        }

        private void SetText(string Data)
        {
            if (Data == null) Data = "";
            // With Max 5, "Hello world" is cut to "Hello" before layout.
            if (Max > 0 && Data.Length > Max) Text = Data.Substring(0, Max);
            else Text = Data;

            /// Check for the case where Text is blank or nonexistent -----
            if (Text.Length < 1)
            {
                // The glyph and position arrays keep their old contents here. Draw returns early
                // on empty text, so it never reads them.
                LeftEdge = 0.0;
                RightEdge = 0.0;
                return;
            }

            /// Set edges, assuming left-alignment ------------------------
            CharLocation = new Vector[Text.Length];
            Glyphs = new FontGlyph[Text.Length];
            double total_width = 0.0;
            int i;
            for (i = 0; i < Text.Length; i++)
            {
                Glyphs[i] = Font.GetGlyph(FontName, Text[i]);
                // With LocalScale.X 10 and glyphs 4 units wide after scaling, two glyphs fit, and
                // the third cuts Text to two characters.
                if (total_width + (Glyphs[i].Width * TextSize.X) > LocalScale.X)
                {
                    Text = Data.Substring(0, i);
                    break;
                }
                // X is the glyph's centre, half its scaled width past the running total.
                CharLocation[i] = new Vector(total_width + ((Glyphs[i].Width * TextSize.X) / 2.0), Glyphs[i].VerticalOffset * TextSize.Y);
                total_width += (Glyphs[i].Width * TextSize.X);
            }

            /// Recalibrate Locations for alignment -----------------------
            double offset = 0.0;
            // Top and Bottom variants align horizontally like their plain counterparts. Any other
            // value, such as Undefined, gives offset 0 and leaves the edges from the previous
            // layout.
            switch (TextAlignment)
            {
                case GUIPosition.Middle:
                case GUIPosition.Top:
                case GUIPosition.Bottom:
                    // With a total width of 8, the offset is -4 and the edges are -4 and 4.
                    offset = -total_width / 2.0;
                    LeftEdge = -total_width / 2.0;
                    RightEdge = total_width / 2.0;
                    break;
                case GUIPosition.Left:
                case GUIPosition.TopLeft:
                case GUIPosition.BottomLeft:
                    offset = -Scale.X / 2.0;
                    LeftEdge = 0.0;
                    RightEdge = total_width;
                    break;
                case GUIPosition.Right:
                case GUIPosition.TopRight:
                case GUIPosition.BottomRight:
                    // With Scale.X 20 and a total width of 8, the offset is 2, so the last glyph
                    // ends at 10, the right border.
                    offset = Scale.X / 2 - total_width;
                    LeftEdge = -total_width;
                    RightEdge = 0.0;
                    break;
            }
            for (i = 0; i < Text.Length; i++)
                CharLocation[i].X += offset;

        }

        public override void Command(string Task, object Data)
        {
            switch (Task)
            {
                case "Text":
                    // Any object is accepted and converted with ToString. Null is ignored without
                    // a BadCommand report.
                    if (Data != null) this.SetText(Data.ToString());
                    break;
                case "Font":
                    if (Data is String) this.SetFont((String)Data);
                    else this.BadCommand(Task, Data);
                    break;
                case "Max":
                    // Only a boxed int is accepted here. Other numeric types go to BadCommand.
                    if (Data is Int32) this.Max = (Int32)Data;
                    else this.BadCommand(Task, Data);
                    break;
                case "Text Size":
                    if (Data is Size)
                    {
                        this.TextSize = (Size)Data;
                        this.SetText(Text);
                    }
                    else this.BadCommand(Task, Data);
                    break;
                case "Text Alignment":
                    if (Data is GUIPosition)
                    {
                        this.TextAlignment = (GUIPosition)Data;
                        this.SetText(Text);
                    }
                    else this.BadCommand(Task, Data);
                    break;
                default:
                    base.Command(Task, Data);
                    break;
            }
        }

        public override object Query(string Subject)
        {
            switch (Subject)
            {
                case "Text":
                    return Text;
                case "Font":
                    return FontName;
                case "Text Size":
                    return TextSize;
                case "Max":
                    return Max;
                case "Right Edge":
                    // Measured from Location after alignment, as set by the last layout.
                    return RightEdge;
                case "Text Alignment":
                    return TextAlignment;
                default:
                    return base.Query(Subject);
            }
        }

        protected override void Init()
        {
            base.Init();

            Interactive = false;

        }
    }
}
