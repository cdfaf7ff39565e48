using System;

namespace ZenvoRa
{
    /// <summary>
    /// Customer page: its button asks the device for its customer data. It works only while a
    /// device is connected.
    /// </summary>
    public class UserControl9 : FunctionPage
    {
        public event EventHandler<byte[]> DataSent;

        private static readonly string[][] Texts =
        {
            new string[] { "客戶", "讀取" },
            new string[] { "Customer", "Read" },
            new string[] { "Cliente", "Leer" },
            new string[] { "Cliente", "Ler" },
            new string[] { "Client", "Lire" },
        };

        public UserControl9() : base(true)
        {
            button1.Enabled = false;
        }

        protected override void OnButton()
        {
            DataSent?.Invoke(this, new byte[] { 0x55, 0x55, 0x00, 0x00, 0x00, 0x04 });
        }

        public void Reset()
        {
            ClearData();
        }

        public void ConnectEnable(bool enable)
        {
            button1.Enabled = enable;
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
