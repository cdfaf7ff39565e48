using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ZenvoRa
{
    // The flags type of the MoveFileEx declaration in Form1.cs. Nothing calls MoveFileEx, so no
    // flag is named.
    internal enum MoveFileFlags
    {
    }

    public partial class Form1 : Form
    {
        string Language, message_textbox, texts_tmp, texts_Serie, texts_Sinc, texts_final = "", text;
        string Brand, IC, Customer_Boot, Venta = "";
        string Lite_Master_ver, Lite_Customer_license, HCD900_Master_ver;
        byte[] EEPROM = new byte[8192];
        byte[] SendDataBuffer, ReceiveDataBuffer;
        string[] ports;
        // The length limit of the grid's editing box, kept so that the next edit can remove it.
        KeyPressEventHandler CellLength_KeyPress;

        // NowPage names the function page that receives parsed frames: Freq, FixedCode,
        // RollingCode, CheckCode, Reproduce or Customer; "" for the brand page and the grid.
        static string NowPage = "";
        static List<byte> allReceivedData = new List<byte>();
        static ManualResetEvent pauseEvent_Receive = new ManualResetEvent(false);
        static ManualResetEvent pauseEvent_Clear = new ManualResetEvent(false);
        static ManualResetEvent pauseEvent_Check = new ManualResetEvent(false);
        static bool Lite_900, LeavePage, DoubleCheck, NewFendavio, WriteEEData, Reproduce_flag, Taiwan_RollingAuto, dataReceivedRecently;
        static int next_tmp;
        static bool Background_reveive = true, Background_clear = true, Backgroung_check = true;
        static Thread dataReceiverThread = new Thread(ReceiveDataInBackground);
        static Thread clearDataThread = new Thread(ClearDataInBackground);

        // The pages are static because the background receive code reaches them.
        static UserControl1 HCD900Page = new UserControl1();
        static UserControl2 HCDLitePage = new UserControl2();
        static UserControl4 FreqPage = new UserControl4();
        static UserControl5 FixedCodePage = new UserControl5();
        static UserControl6 RollingCodePage = new UserControl6();
        static UserControl7 CheckCodePage = new UserControl7();
        static UserControl8 ReproducePage = new UserControl8();
        static UserControl9 CustomerPage = new UserControl9();

        /// <summary>
        /// Shows a message in Form3, modally. Types: 1 notice, 2 error or prompt, 3 done, 4
        /// question. Callers read frm3.DialogResult afterwards; after a question DoubleCheck tells
        /// whether it was confirmed.
        /// </summary>
        public void Tip(string message, int type)
        {
            frm3.SetMessage(message, type);
            frm3.ShowDialog(this);
            if (type == 4)
                DoubleCheck = frm3.DialogResult == DialogResult.OK;
        }

        private void MainPage_ShowPanelRequested1(object sender, EventArgs e)
        {
            HCDLitePage_ShowPanelRequested1(sender, e);
        }

        private void MainPage_ShowPanelRequested2(object sender, EventArgs e)
        {
            HCDLitePage_HidePanelRequested2(sender, e);
        }
    }
}
