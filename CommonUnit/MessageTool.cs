/*
 * Raises DeActivate on each left mouse-button press in the window it is attached to, then passes
 * the message on to default handling.
 */
using System.Windows.Forms;
using WUL.Forms;

namespace CommonUnit
{
    class MessageTool:NativeWindow
    {
        const int WM_LBUTTONDOWN = 0x0201;
        public event DeActivateEventHandler DeActivate;
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                if(DeActivate!=null)
                    DeActivate();
            }
            base.WndProc(ref m);
        }
    }
}
