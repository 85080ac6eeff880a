namespace CyriRen
{
    /// <summary>
    /// Input events; the A, B and C suffixes separate three buttons. Click and Pressed are other
    /// names for UP_A, the release that runs ClickEvent, and CursorLeave for HOVER_OFF.
    /// </summary>
    public enum InputTypes { HOVER, HOVER_ON, HOVER_OFF, DOWN_A, DOWN_B, DOWN_C, HOLD_A, HOLD_B, HOLD_C, UP_A, UP_B, UP_C, 
        SCROLL_UP, SCROLL_DOWN, MOVE_UP, MOVE_DOWN, MOVE_LEFT, MOVE_RIGHT, SWITCH, CONFIRM, CANCEL, FOCUS, LOSE_FOCUS,
        Click = UP_A, Pressed = UP_A, CursorLeave = HOVER_OFF }
}
