// Stand-in for JCS.ToggleSwitch, an outside control library that no package registry serves.
// The program only reads and sets Checked and listens to CheckedChanged, so a CheckBox drawn as a
// push button does the work: pressed is on, released is off.
using System.Windows.Forms;

namespace JCS
{
    public class ToggleSwitch : CheckBox
    {
        public ToggleSwitch()
        {
            Appearance = Appearance.Button;
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Text = "OFF";
        }

        protected override void OnCheckedChanged(System.EventArgs e)
        {
            Text = Checked ? "ON" : "OFF";
            base.OnCheckedChanged(e);
        }
    }
}
