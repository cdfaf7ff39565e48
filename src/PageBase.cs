using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// A brand's home page in panel2: the brand's name over a blank place for its art.
    /// </summary>
    public class BrandPage : UserControl
    {
        protected Label label1 = new Label();
        protected Panel panel1 = new Panel();

        public BrandPage(string brand)
        {
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            label1.Text = brand;
            label1.Dock = DockStyle.Top;
            label1.Height = 80;
            label1.TextAlign = ContentAlignment.MiddleCenter;
            label1.Font = new Font(Font.FontFamily, 28F, FontStyle.Bold);
            label1.ForeColor = Color.Peru;
            panel1.Dock = DockStyle.Fill;
            Controls.Add(panel1);
            Controls.Add(label1);
        }
    }

    /// <summary>
    /// A menu page in panel1: a column of buttons. Button n (1-based) calls OnButton(n); the
    /// button of the page shown is marked.
    /// </summary>
    public abstract class MenuPage : UserControl
    {
        protected Label label1 = new Label();
        protected Button[] buttons;
        private int shown = 1, previous = 1;

        protected MenuPage(string title, int count)
        {
            Dock = DockStyle.Fill;
            label1.Text = title;
            label1.Dock = DockStyle.Top;
            label1.Height = 40;
            label1.TextAlign = ContentAlignment.MiddleCenter;
            label1.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            buttons = new Button[count];
            for (int i = 0; i < count; i++)
            {
                int n = i + 1;
                buttons[i] = new Button { Name = "button" + n, Height = 44, Dock = DockStyle.Top, Margin = new Padding(0, 4, 0, 4) };
                buttons[i].Click += (sender, e) => Choose(n);
            }
            Controls.AddRange(buttons.Reverse().ToArray());
            Controls.Add(label1);
            Mark(shown);
        }

        private void Choose(int n)
        {
            previous = shown;
            shown = n;
            Mark(n);
            OnButton(n);
        }

        protected abstract void OnButton(int n);

        protected void Mark(int n)
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].BackColor = i == n - 1 ? Color.Peru : SystemColors.Control;
        }

        /// <summary>
        /// After a switch was cancelled, marks again the button of the page still shown.
        /// </summary>
        protected void MarkPrevious()
        {
            shown = previous;
            Mark(shown);
        }

        /// <summary>texts[language][button]: the labels in the order of comboBox3.</summary>
        protected void SetTexts(string[][] texts, int index)
        {
            if (index < 0 || index >= texts.Length)
                return;
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].Text = texts[index][i];
        }
    }

    /// <summary>
    /// A function page in panel2: its title, a line of information, its one button and the frames
    /// the device sent while it is shown, in hex.
    /// </summary>
    public abstract class FunctionPage : UserControl
    {
        protected Label label1 = new Label();
        protected Label label2 = new Label();
        protected Button button1 = new Button();
        protected TextBox textBox1 = new TextBox();

        protected FunctionPage(bool hasButton)
        {
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            label1.SetBounds(12, 8, 400, 32);
            label1.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            label2.SetBounds(12, 44, 400, 22);
            button1.SetBounds(420, 12, 150, 44);
            button1.Visible = hasButton;
            button1.Click += (sender, e) => OnButton();
            textBox1.SetBounds(12, 72, 558, 340);
            textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox1.Multiline = true;
            textBox1.ReadOnly = true;
            textBox1.ScrollBars = ScrollBars.Vertical;
            textBox1.Font = new Font(FontFamily.GenericMonospace, 10F);
            Controls.AddRange(new Control[] { label1, label2, button1, textBox1 });
        }

        protected virtual void OnButton()
        {
        }

        /// <summary>
        /// Adds a frame from the device as one line of hex. It is called from the receive
        /// threads, so it passes to the UI thread.
        /// </summary>
        public void ShowData(byte[] data)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<byte[]>(ShowData), data);
                return;
            }
            textBox1.AppendText(BitConverter.ToString(data).Replace("-", " ") + Environment.NewLine);
        }

        protected void ClearData()
        {
            textBox1.Clear();
            label2.Text = "";
        }

        /// <summary>texts[language]: the title and the button's label, in the order of comboBox3.</summary>
        protected void SetTexts(string[][] texts, int index)
        {
            if (index < 0 || index >= texts.Length)
                return;
            label1.Text = texts[index][0];
            button1.Text = texts[index][1];
        }

        // The labels of the page's one button, in the order of comboBox3.
        protected static readonly string[] Start = { "開始", "Start", "Iniciar", "Iniciar", "Démarrer" };
    }
}
