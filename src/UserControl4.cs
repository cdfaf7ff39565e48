using System;

namespace ZenvoRa
{
    /// <summary>
    /// Frequency page: its button starts the detection again; the device then sends what it
    /// receives, now and then.
    /// </summary>
    public class UserControl4 : FunctionPage
    {
        public event EventHandler<byte[]> DataSent;

        private static readonly string[][] Texts =
        {
            new string[] { "頻率", Start[0] },
            new string[] { "Frequency", Start[1] },
            new string[] { "Frecuencia", Start[2] },
            new string[] { "Frequência", Start[3] },
            new string[] { "Fréquence", Start[4] },
        };

        public UserControl4() : base(true)
        {
        }

        protected override void OnButton()
        {
            DataSent?.Invoke(this, new byte[] { 0x55, 0x55, 0x11, 0x00, 0xEF, 0x04 });
        }

        public void Reset()
        {
            ClearData();
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
