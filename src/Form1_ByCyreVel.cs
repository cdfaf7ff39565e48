/*
 * Checks whether a program shows up in the machine-wide uninstall registry lists, downloads a text
 * file over HTTP as lines, and turns Intel HEX records into one flat byte array. The downloaded
 * line array can go straight into ParseHexFile. Registry errors are appended to textBox11 rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Media;
using Microsoft.Win32;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Searches the native uninstall key first, then the WOW6432Node key where 32-bit
        /// installers register on 64-bit Windows; a match in either one returns true.
        /// </summary>
        private bool IsApplicationInstalled(string appName)
        {
            if (CheckRegistryKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", appName))
            {
                return true;
            }

            if (CheckRegistryKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", appName))
            {
                return true;
            }

            return false;
        }
        private bool CheckRegistryKey(string registryPath, string appName)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(registryPath))
                {
                    if (key != null)
                    {
                        foreach (var subKeyName in key.GetSubKeyNames())
                        {
                            using (var subKey = key.OpenSubKey(subKeyName))
                            {
                                var displayName = subKey?.GetValue("DisplayName")?.ToString();
                                // Matches by case-insensitive substring, so appName "pl2303"
                                // matches a DisplayName such as "USB PL2303 Driver"; entries
                                // without a DisplayName are skipped.
                                if (!string.IsNullOrEmpty(displayName) && displayName.IndexOf(appName, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
			catch(Exception ex)
            {
				// An exception ends the search of this path with false after logging, and
				// IsApplicationInstalled then still tries the other path.
				message_textbox = Environment.NewLine + "Check failed(PL2303) : " + ex.Message;
				textBox11.Text += message_textbox;
			}
            return false;
        }



        /// <summary>
        /// Only data records (type 00) add bytes, appended in file order; the offset field and
        /// extended-address records are not used to place bytes.
        /// </summary>
        public byte[] ParseHexFile(string[] hexLines)
        {
            var data = new List<byte>();

            foreach (string line in hexLines)
            {
                if (string.IsNullOrWhiteSpace(line) || !line.StartsWith(":")) continue;

                // Eleven characters is the shortest record: colon, two-digit length, four-digit
                // offset, two-digit type and two-digit checksum.
                if (line.Length < 11)
                {
                    throw new FormatException("Invalid hex record: " + line);
                }

                int length = Convert.ToInt32(line.Substring(1, 2), 16);
                if (line.Length < 11 + length * 2)
                {
                    throw new FormatException("Invalid hex record length: " + line);
                }

                int offset = Convert.ToInt32(line.Substring(3, 4), 16);
                int recordType = Convert.ToInt32(line.Substring(7, 2), 16);
                string payload = line.Substring(9, length * 2);
                int checksum = Convert.ToInt32(line.Substring(9 + length * 2, 2), 16);

                byte[] payloadBytes = new byte[length];
                // The checksum byte is the two's complement of the sum of all the other bytes, so
                // the full sum must be 0 mod 256; for ":0100000001FE", 01+00+00+00+01+FE = 0x100,
                // whose low byte is 0.
                int sum = length + (offset >> 8) + (offset & 0xFF) + recordType + checksum;
                for (int i = 0; i < length; i++)
                {
                    string hexByteStr = payload.Substring(i * 2, 2);
                    payloadBytes[i] = Convert.ToByte(hexByteStr, 16);
                    sum += payloadBytes[i];
                }

                if ((sum & 0xFF) != 0)
                {
                    throw new FormatException("Hex record checksum mismatch: " + line);
                }

                if (recordType == 0x00) // Data record
                {
                    data.AddRange(payloadBytes);
                }
            }

            return data.ToArray();
        }
        /// <summary>
        /// Splitting on both CR and LF with RemoveEmptyEntries handles CRLF endings without
        /// producing blank entries.
        /// </summary>
        private static string[] DownloadHexFile(string fileUrl)
        {
            using (WebClient client = new WebClient())
            {
                // User-Agent 추가 (동적 서비스에서 필요할 수 있음)
                client.Headers.Add(HttpRequestHeader.UserAgent, "Mozilla/5.0");

                // 텍스트 데이터 가져오기
                string response = client.DownloadString(fileUrl);

                // 줄 단위로 분리
                return response.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
