using System;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The HCD-900 twin of HCDLiteconnected. HCD900CMD holds the reply to the 0x00 query:
        /// bytes 6-7 and 8 are the version ("1006.02"), and the version / 100 names the boot.
        /// </summary>
        private void HCD900connected()
        {
            if (Language == "中文")
                textBox11.Text = "HCD-900已連線";
            else if (Language == "English")
                textBox11.Text = "HCD-900 Connected";
            else if (Language == "Español")
                textBox11.Text = "Conectado a la HCD-900";
            else if (Language == "Português")
                textBox11.Text = "Ligado ao HCD-900";
            else if (Language == "Français")
                textBox11.Text = "Connexion au HCD-900";

            OpenToggleSwitch(true);

            Lite_900 = false;
            panel1.Controls.Clear();
            panel1.Controls.Add(HCD900Page);

            HCD900_Customer_ver = BitConverter.ToString(HCD900CMD, 6, 2).Replace("-", "") + "." + BitConverter.ToString(HCD900CMD, 8, 1).Replace("-", "");
            HCD900_Customer_FW_ver = double.Parse(HCD900_Customer_ver, CultureInfo.InvariantCulture);
            double Customer_Boot_ver = Math.Truncate(HCD900_Customer_FW_ver / 100);
            if ((Customer_Boot_ver == 10) || (Customer_Boot_ver == 12))
                Customer_Boot = "Fenlavia Spain";
            else if (Customer_Boot_ver == 11)
                Customer_Boot = "SYVELIX";
            else if (Customer_Boot_ver == 20)
                Customer_Boot = "Taiwan";
            else if (Customer_Boot_ver == 30)
                Customer_Boot = "Fendavio";
            HCDLitePage_ShowPanelRequested1(this, EventArgs.Empty);

            label4.BackColor = Color.LightYellow;
            label5.BackColor = Color.LightYellow;
            label4.Text = "Model : " + "\rBoot : " + "\rVersion : " + "\rSN : ";
            label5.Text = "HCD-900" + "\r" + Customer_Boot + "\r" + HCD900_Customer_ver + "\r";

            // The server's list holds one version a line; only a newer one of the same boot (the
            // first four digits) is offered.
            bool newer = false;
            foreach (string line in HCD900_ver)
            {
                double version;
                string entry = line.Trim();
                if (entry.Length >= 4 && entry.Substring(0, 4) == HCD900_Customer_ver.Substring(0, 4)
                    && double.TryParse(entry, NumberStyles.Float, CultureInfo.InvariantCulture, out version) && version > HCD900_Customer_FW_ver)
                {
                    HCD900_Master_FW_ver = version;
                    newer = true;
                }
            }
            button_WOC7.Visible = newer;
            button_WOC7.Enabled = newer;
            if (HCD900_ver.Length == 0)
            {
                if (Language == "中文")
                    message_textbox = Environment.NewLine + "伺服器連線異常，無法得知最新版本。";
                else if (Language == "English")
                    message_textbox = Environment.NewLine + "Server connection error, unable to know the latest version.";
                else if (Language == "Español")
                    message_textbox = Environment.NewLine + "Error de conexión al servidor, no se puede saber la última versión.";
                else if (Language == "Português")
                    message_textbox = Environment.NewLine + "Erro de ligação do servidor, não é possível saber a versão mais recente.";
                else if (Language == "Français")
                    message_textbox = Environment.NewLine + "Erreur de connexion au serveur, impossible de connaître la dernière version.";
            }
            else if (newer)
            {
                if (Language == "中文")
                    message_textbox = Environment.NewLine + "HCD-900主機韌體不是最新版本，請更新。";
                else if (Language == "English")
                    message_textbox = Environment.NewLine + "HCD-900 firmware is not the latest version." + Environment.NewLine + "Please upgrade.";
                else if (Language == "Español")
                    message_textbox = Environment.NewLine + "El firmware de HCD-900 no está en la última versión." + Environment.NewLine + "Por favor, actualice.";
                else if (Language == "Português")
                    message_textbox = Environment.NewLine + "O firmware do HCD-900 não está na versão mais recente." + Environment.NewLine + "Por favor, atualize.";
                else if (Language == "Français")
                    message_textbox = Environment.NewLine + "Le firmware HCD-900 n'est pas à jour." + Environment.NewLine + "Veuillez mettre à jour.";
            }
            else
            {
                if (Language == "中文")
                    message_textbox = Environment.NewLine + "HCD-900主機韌體已是最新版本。";
                else if (Language == "English")
                    message_textbox = Environment.NewLine + "HCD-900 firmware is the latest version.";
                else if (Language == "Español")
                    message_textbox = Environment.NewLine + "El firmware de HCD-900 está en la última versión.";
                else if (Language == "Português")
                    message_textbox = Environment.NewLine + "O firmware do HCD-900 está na versão mais recente.";
                else if (Language == "Français")
                    message_textbox = Environment.NewLine + "Le firmware HCD-900 est à jour.";
            }
            textBox11.Text = textBox11.Text + message_textbox;

            CustomerPage.ConnectEnable(true);
            // The receive loop runs for the HCD-900, whose pages take frames from it.
            pauseEvent_Clear.Reset();
            pauseEvent_Receive.Set();
            pauseEvent_Check.Set();
        }

        /// <summary>
        /// Checks a reply as the background parser reads a frame: 55 55 01, then bytes up to a
        /// checksum and 04, where 0x01 plus the data bytes plus the checksum wrap to 0. 05 escapes
        /// a following 04, 05 or 55 (summed as data) and may stand before the checksum. A reply
        /// that fails leaves HCD900CMD null, so the callers' null tests reject it.
        /// </summary>
        private void CheckHCD900CMD(byte[] reply)
        {
            if (reply != null && reply.Length > 4 && reply[0] == 0x55 && reply[1] == 0x55 && reply[2] == 0x01)
            {
                byte checksum = 1;
                for (int j = 3; j < reply.Length - 1; j++)
                {
                    if (reply[j] == 0x05)
                    {
                        if (j + 2 < reply.Length && reply[j + 1] == (byte)(0 - checksum) && reply[j + 2] == 0x04)
                            return;
                        if (reply[j + 1] == 0x04 || reply[j + 1] == 0x05 || reply[j + 1] == 0x55)
                            checksum += reply[++j];
                    }
                    else
                    {
                        if (reply[j] == (byte)(0 - checksum) && reply[j + 1] == 0x04)
                            return;
                        checksum += reply[j];
                    }
                }
            }
            HCD900CMD = null;
        }

        /// <summary>
        /// Runs on clearDataThread. While pauseEvent_Clear is set (only on the Freq page), it
        /// empties the receive buffer every second.
        /// </summary>
        private static void ClearDataInBackground()
        {
            while (Background_clear)
            {
                pauseEvent_Clear.WaitOne();
                Thread.Sleep(1000);
                lock (allReceivedData)
                    allReceivedData.Clear();
                next_tmp = 0;
            }
        }

        /// <summary>
        /// Runs on checkConnectThread. While pauseEvent_Check is set (a device is connected), it
        /// checks every second that the port is still open and listed; when it is not, it turns
        /// the switch off on the UI thread, and the disconnect branch runs.
        /// </summary>
        private static void CheckConnectInBackground(Form1 form)
        {
            while (Backgroung_check)
            {
                Thread.Sleep(1000);
                pauseEvent_Check.WaitOne();
                if (!Backgroung_check)
                    break;
                try
                {
                    // The test runs on the UI thread, so a connect that closes and opens the port
                    // again is never caught half way.
                    form.Invoke(new Action(() =>
                    {
                        if (form.toggleSwitch1.Checked && (!comport.IsOpen || !SerialPort.GetPortNames().Contains(comport.PortName)))
                            form.toggleSwitch1.Checked = false;
                    }));
                }
                catch (Exception)
                {
                }
            }
        }

        private static void ResetInputTimer()
        {
            _inputTimer.Stop();
            _inputTimer.Start();
        }

        /// <summary>
        /// 3 s after bytes that never made a frame: they are dropped.
        /// </summary>
        private static void InputTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (allReceivedData)
                allReceivedData.Clear();
            next_tmp = 0;
            running = false;
        }

        /// <summary>
        /// Hands a frame from the device to the page that NowPage names.
        /// </summary>
        private static void ProcessReceivedData(byte[] frame)
        {
            if (NowPage == "Freq")
                FreqPage.ShowData(frame);
            else if (NowPage == "FixedCode")
                FixedCodePage.ShowData(frame);
            else if (NowPage == "RollingCode")
                RollingCodePage.ShowData(frame);
            else if (NowPage == "CheckCode")
                CheckCodePage.ShowData(frame);
            else if (NowPage == "Reproduce")
                ReproducePage.ShowData(frame);
            else if (NowPage == "Customer")
                CustomerPage.ShowData(frame);
        }

        private void HCD900Page_ShowPanelRequested1(object sender, EventArgs e)
        {
            HCD900PageLeave(() => HCDLitePage_ShowPanelRequested1(sender, e));
        }

        private void HCD900Page_HidePanelRequested2(object sender, EventArgs e)
        {
            HCD900PageLeave(() => HCDLitePage_HidePanelRequested2(sender, e));
        }

        /// <summary>
        /// Leaves the function pages for the brand page or the grid, in the order of the other
        /// page switches (Form1.PagesAndReceive.cs), with no mode command after it. The receive
        /// loop is resumed only if it was running: the install and upgrade commands pause it, then
        /// call this.
        /// </summary>
        private void HCD900PageLeave(Action show)
        {
            if (LeavePage)
            {
                if (Language == "中文")
                    Tip("確定要離開嗎?", 4);
                else if (Language == "English")
                    Tip("Are You Sure To Quit?", 4);
                else if (Language == "Español")
                    Tip("Salir?", 4);
                else if (Language == "Português")
                    Tip("Salir?", 4);
                else if (Language == "Français")
                    Tip("Quitter le Programe?", 4);
                if (!DoubleCheck)
                {
                    HCD900Page.RefreshMenu();
                    return;
                }
            }
            bool receiving = pauseEvent_Receive.WaitOne(0);
            pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
            allReceivedData.Clear();
            NowPage = "";
            show();

            comport.DiscardInBuffer();
            comport.Write(new byte[] { 0x55, 0x55, 0x21, 0x00, 0xDF, 0x04 }, 0, 6);
            byte[] rtn = ReceiveByteDataWithTimeout(500, 0x07);
            if (LeavePage)
            {
                comport.DiscardInBuffer();
                comport.Write(new byte[] { 0x55, 0x55, 0x20, 0x00, 0xE0, 0x04 }, 0, 6);
                rtn = ReceiveByteDataWithTimeout(500, 0x07);
            }
            LeavePage = false;
            comport.DiscardInBuffer();
            if (receiving)
                pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            pauseEvent_Clear.Reset();
        }

        // A function page's button sends the page's frame; leaving the page then asks first.
        private void UserControl4_DataSent(object sender, byte[] frame)
        {
            SendPageFrame(frame);
        }

        private void UserControl5_DataSent(object sender, byte[] frame)
        {
            SendPageFrame(frame);
        }

        private void UserControl6_DataSent(object sender, byte[] frame)
        {
            SendPageFrame(frame);
        }

        private void UserControl8_DataSent(object sender, byte[] frame)
        {
            SendPageFrame(frame);
        }

        private void UserControl9_DataSent(object sender, byte[] frame)
        {
            SendPageFrame(frame);
        }

        private void SendPageFrame(byte[] frame)
        {
            comport.Write(frame, 0, frame.Length);
            LeavePage = true;
        }
    }
}
