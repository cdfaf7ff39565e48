using System.Drawing;
using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// The message box of Tip: the message, OK and Cancel. The caller reads DialogResult.
    /// </summary>
    public class Form3 : Form
    {
        private PictureBox pictureBox1 = new PictureBox();
        private Label label1 = new Label();
        private Button button1 = new Button();
        private Button button2 = new Button();

        public Form3()
        {
            ClientSize = new Size(420, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            pictureBox1.SetBounds(16, 20, 32, 32);
            label1.SetBounds(64, 16, 340, 100);
            label1.Font = new Font(Font.FontFamily, 11F);
            button1.SetBounds(224, 126, 88, 30);
            button1.Text = "OK";
            button1.DialogResult = DialogResult.OK;
            button2.SetBounds(318, 126, 88, 30);
            button2.Text = "Cancel";
            button2.DialogResult = DialogResult.Cancel;
            AcceptButton = button1;
            CancelButton = button2;
            Controls.AddRange(new Control[] { pictureBox1, label1, button1, button2 });
        }

        /// <summary>
        /// Types: 1 notice, 2 error or prompt, 3 done, 4 question. A notice has no Cancel.
        /// </summary>
        public void SetMessage(string message, int type)
        {
            label1.Text = message;
            Icon icon = type == 2 ? SystemIcons.Error : type == 4 ? SystemIcons.Question : SystemIcons.Information;
            pictureBox1.Image = icon.ToBitmap();
            button2.Visible = type != 1;
        }
    }
}
