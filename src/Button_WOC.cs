using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// The window's buttons. Nothing beyond a Button is asked of it.
    /// </summary>
    public class Button_WOC : Button
    {
    }
}
