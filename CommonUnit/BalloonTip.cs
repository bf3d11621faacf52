/*
 * Declares a parameterless delegate and two enums whose explicit hex values fix each member's
 * number: BalloonPosition uses 0 and 1, and BalloonAlignment runs from 0 to 7.
 */
using System.Windows.Forms;

namespace CommonUnit
{
    public delegate void DeActivateEventHandler();
    #region BalloonTip controls

    public enum BalloonPosition
    {
        Absolute = 0x00,
        Track = 0x01,
    }

    public enum BalloonAlignment
    {
        TopLeft = 0x00,

        TopMiddle = 0x01,

        TopRight = 0x02,

        LeftMiddle = 0x03,

        RightMiddle = 0x04,

        BottomLeft = 0x05,

        BottomMiddle = 0x06,

        BottomRight = 0x07
    }
    #endregion BalloonTip controls
}
