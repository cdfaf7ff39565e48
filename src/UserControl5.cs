using System;
using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// Fixed code page. Its mode command is 0x14 for the Fenlavia Spain boot, else 0x12.
    /// </summary>
    public class UserControl5 : FunctionPage
    {
        public event EventHandler<byte[]> DataSent;

        private string boot = "";

        private static readonly string[][] Texts =
        {
            new string[] { "固定碼", Start[0] },
            new string[] { "Fixed Code", Start[1] },
            new string[] { "Código Fijo", Start[2] },
            new string[] { "Código Fixo", Start[3] },
            new string[] { "Code Fixe", Start[4] },
        };

        public UserControl5() : base(true)
        {
        }

        protected override void OnButton()
        {
            if (boot == "Fenlavia Spain")
                DataSent?.Invoke(this, new byte[] { 0x55, 0x55, 0x14, 0x00, 0xEC, 0x04 });
            else
                DataSent?.Invoke(this, new byte[] { 0x55, 0x55, 0x12, 0x00, 0xEE, 0x04 });
        }

        public void Reset(string boot)
        {
            ClearData();
            this.boot = boot ?? "";
            label2.Text = this.boot;
        }

        /// <summary>
        /// Enables or disables the button. The receive threads call it, so it passes to the UI thread.
        /// </summary>
        public void ButtonDo(bool enable)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(ButtonDo), enable);
                return;
            }
            button1.Enabled = enable;
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
