using System;
using System.Collections.Generic;

namespace ZenvoRa
{
    /// <summary>
    /// Reproduce page (Create Tx on the HCD-900). Its mode byte is 0x15 for the Fenlavia Spain
    /// boot, else 0x16.
    /// </summary>
    public class UserControl8 : FunctionPage
    {
        public event EventHandler<byte[]> DataSent;

        private byte mode = 0x16;

        private static readonly string[][] Texts =
        {
            new string[] { "再生", Start[0] },
            new string[] { "Create Tx", Start[1] },
            new string[] { "Crear Mando", Start[2] },
            new string[] { "Criar Tx", Start[3] },
            new string[] { "Créer Tx", Start[4] },
        };

        public UserControl8() : base(true)
        {
        }

        protected override void OnButton()
        {
            DataSent?.Invoke(this, new byte[] { 0x55, 0x55, mode, 0x00, (byte)(0 - mode), 0x04 });
        }

        public void Customer(string boot)
        {
            mode = boot == "Fenlavia Spain" ? (byte)0x15 : (byte)0x16;
        }

        public void Reset()
        {
            ClearData();
        }

        /// <summary>
        /// Shows the remote to reproduce and sends it in one frame: 55 55, the mode byte, the
        /// serial (4 bytes) and the sync (2 bytes) from their hex digits, then seed, distributor,
        /// serial adjustment and DISC, 4 bytes each, high byte first. 04, 05 and 55 in the body
        /// and the checksum go out behind an 05; the checksum makes the body bytes add up to 0.
        /// </summary>
        public void ReproduceCustomer(string brand, string name, string remark, int seed, int distributor, int adjustSN, int disc)
        {
            label2.Text = brand + "  " + name + " / " + remark + "  " + seed + " " + distributor + " " + adjustSN + " " + disc;

            List<byte> body = new List<byte> { mode };
            body.AddRange(BigEndian(Convert.ToUInt32(name, 16), 4));
            body.AddRange(BigEndian(Convert.ToUInt32(remark, 16), 2));
            foreach (int value in new int[] { seed, distributor, adjustSN, disc })
                body.AddRange(BigEndian((uint)value, 4));

            List<byte> frame = new List<byte> { 0x55, 0x55 };
            byte checksum = 0;
            foreach (byte x in body)
            {
                checksum -= x;
                if (x == 0x04 || x == 0x05 || x == 0x55)
                    frame.Add(0x05);
                frame.Add(x);
            }
            if (checksum == 0x04 || checksum == 0x05 || checksum == 0x55)
                frame.Add(0x05);
            frame.Add(checksum);
            frame.Add(0x04);
            DataSent?.Invoke(this, frame.ToArray());
        }

        private static byte[] BigEndian(uint value, int count)
        {
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++)
                bytes[i] = (byte)(value >> (8 * (count - 1 - i)));
            return bytes;
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
