using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the first count bytes of EEPROM: EEData gets them as lower-case hex, and the grid
        /// one row a remote of the model in Brand, read from the same places that
        /// dataGridView1_CellValueChanged writes and restores (Form1.GridEdit.cs). Fenlavia and
        /// Professional images have no remotes to show.
        /// </summary>
        private void ShowEEPROM(int count)
        {
            for (int k = 0; k < count; k++)
                EEData[k] = EEPROM[k].ToString("x2");

            isUpdating = true;
            dataGridView1.Rows.Clear();
            int rows = RemoteCount(Brand);
            for (int r = 0; r < rows; r++)
            {
                string serial, sync;
                object number;
                ReadRemote(r, out serial, out number, out sync);
                uint syncValue = uint.Parse(sync, NumberStyles.HexNumber);
                dataGridView1.Rows.Add(r + 1, serial.ToUpper(), number, sync.ToUpper(), syncValue, syncValue == 0 ? "Off" : "Active");
            }
            isUpdating = false;
            isClearing = false;
            FileZoom = true;

            int shown = Math.Min(rows, dataGridView1.DisplayedRowCount(true));
            UpdateRowsInView(0, shown);
            UpdateRemainingRows(shown, rows);
        }

        /// <summary>
        /// How many remotes the model's layout holds in its image.
        /// </summary>
        private static int RemoteCount(string brand)
        {
            switch (brand)
            {
                case "GO 500": return 500;
                case "SRT 255": return 255;
                case "SRT 1000": return 1000;
                case "NICE-BM 250": return 63;    // 8 bytes a remote from byte 8 of 512
                case "ERREKA 250": return 250;
                case "ERREKA 500": return 500;
                case "ERREKA 1000": return 500;   // the layout has two banks of 250
                case "CLEMSA-MUT 400": return 400;
                case "NEO-JCM TM 126":
                case "NEO-JCM TM 2G 126": return 126;
                case "NEO-JCM TM 500":
                case "NEO-JCM TM 2G 500": return 500;
                default: return 0;
            }
        }

        /// <summary>
        /// Row r of the model in Brand: the serial's hex digits and the number column 2 shows for
        /// them, and the sync's hex digits.
        /// </summary>
        private void ReadRemote(int r, out string serial, out object number, out string sync)
        {
            if (Brand == "GO 500")
            {
                serial = EEData[98 + r * 3].Substring(1, 1) + EEData[97 + r * 3] + EEData[96 + r * 3];
                number = uint.Parse(serial, NumberStyles.HexNumber) & 0xfffff;
                sync = EEData[1597 + r * 5] + EEData[1596 + r * 5];
            }
            else if (Brand == "SRT 255" || Brand == "SRT 1000")
            {
                serial = EEData[4 + r * 4].Substring(1, 1) + EEData[5 + r * 4] + EEData[6 + r * 4] + EEData[7 + r * 4];
                number = uint.Parse(serial, NumberStyles.HexNumber) & 0x1fffff;
                sync = EEData[1030 + r * 4] + EEData[1031 + r * 4];
            }
            else if (Brand == "NICE-BM 250")
            {
                serial = EEData[8 + r * 8] + EEData[9 + r * 8] + EEData[10 + r * 8] + EEData[11 + r * 8];
                number = uint.Parse(serial, NumberStyles.HexNumber);
                sync = EEData[12 + r * 8] + EEData[13 + r * 8];
            }
            else if (Brand == "CLEMSA-MUT 400")
            {
                serial = EEData[12 + r * 5] + EEData[11 + r * 5] + EEData[10 + r * 5];
                int se = Convert.ToInt32(serial, 16) & 0xffffff;
                if ((((se >> 16) & 0xff) == 0x60) || (((se >> 16) & 0xff) == 0x70)) se += 0x200000;
                else if (((se >> 16) & 0xff) >= 0x80) se -= 0x800000;
                number = se;
                sync = EEData[14 + r * 5] + EEData[13 + r * 5];
            }
            else if (Brand.StartsWith("ERREKA"))
            {
                // Rows from 250 on are in the second bank, 1548 bytes higher.
                int bank = r < 250 ? 0 : 1548;
                serial = EEData[2 + bank + r * 2].Substring(1, 1) + EEData[3 + bank + r * 2] + EEData[514 + bank + r * 2] + EEData[515 + bank + r * 2];
                number = uint.Parse(serial, NumberStyles.HexNumber);
                sync = EEData[1026 + bank + r * 2] + EEData[1027 + bank + r * 2];
            }
            else
            {
                // NEO-JCM: only the low three bits of the first digit's nibble are shown. The 126
                // model's second bank starts at row 63, the 500 model's at row 254.
                int serialBank, tail, syncBase;
                if (Brand.EndsWith("126"))
                {
                    serialBank = r < 63 ? 2 : 388;
                    tail = r < 63 ? 130 : 516;
                    syncBase = r < 63 ? 258 : 644;
                }
                else
                {
                    serialBank = r < 254 ? 2 : 1542;
                    tail = r < 254 ? 514 : 2054;
                    syncBase = r < 254 ? 1026 : 2566;
                }
                byte first = (byte)(Convert.ToByte(EEData[serialBank + r * 2].Substring(1, 1), 16) & 0x7);
                serial = first.ToString("X1") + EEData[serialBank + 1 + r * 2] + EEData[tail + r * 2];
                int ss = Convert.ToInt32(serial, 16) & 0xfffff;
                if ((((ss >> 16) & 0xff) == 0x06) || (((ss >> 16) & 0xff) == 0x07)) ss += 0x20000; else if (((ss >> 16) & 0xff) >= 0x08) ss -= 0x80000;
                ss = (int)((ss & 0xFFFF0000) + ((ss & 0xff) << 8) + ((ss >> 8) & 0xff));
                number = ss;
                sync = EEData[syncBase + r * 2] + EEData[syncBase + 1 + r * 2];
            }
        }

        /// <summary>
        /// AES with a 256-bit key made from the key string (SHA-256 of its UTF-8 bytes) and a new
        /// random IV, which leads the cipher text. The result is Base64 text, with no spaces.
        /// </summary>
        private static string EncryptContent(string content, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey(key);
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(content);
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
                }
            }
        }

        /// <summary>
        /// The reverse of EncryptContent. Text that is not such a cipher text throws.
        /// </summary>
        private static string DecryptContent(string content, string key)
        {
            byte[] data = Convert.FromBase64String(content.Trim());
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey(key);
                aes.IV = data.Take(16).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        private static byte[] AesKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }
    }
}
