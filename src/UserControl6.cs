using System;

namespace ZenvoRa
{
    /// <summary>
    /// Rolling code page.
    /// </summary>
    public class UserControl6 : FunctionPage
    {
        public event EventHandler<byte[]> DataSent;

        private static readonly string[][] Texts =
        {
            new string[] { "滾動碼", Start[0] },
            new string[] { "Rolling Code", Start[1] },
            new string[] { "Código Variable", Start[2] },
            new string[] { "Código Variável", Start[3] },
            new string[] { "Code Tournant", Start[4] },
        };

        public UserControl6() : base(true)
        {
        }

        protected override void OnButton()
        {
            DataSent?.Invoke(this, new byte[] { 0x55, 0x55, 0x13, 0x00, 0xED, 0x04 });
        }

        public void Reset(string boot, string version)
        {
            ClearData();
            label2.Text = boot + "  " + version;
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
