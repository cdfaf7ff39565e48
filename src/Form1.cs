using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Media;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using JCS;
using System.Security.Cryptography;


namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string name = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");
            name = name.Replace(".", "_");

            if (name.EndsWith("_resources")) return null;

            System.Resources.ResourceManager rm = new System.Resources.ResourceManager(GetType().Namespace + ".Properties.Resources", Assembly.GetExecutingAssembly());

            byte[] bytes = (byte[])rm.GetObject(name);
            if (bytes == null) return null;
            return Assembly.Load(bytes);
        }

        private string[] Serie_H = new string[1024];
        private string[] Serie_N = new string[1024];
        private string[] Sinc_H = new string[1024];
        private string[] Sinc_N = new string[1024];
        private string[] Estado = new string[1024];
        private string[] EEData = new string[8192];
        private byte[] HCD900CMD = new byte[256];
        private byte[] FixedCodeData = new byte[82];

        string extension = "";
        static int ee_count = 0;
        static int ee_checkcount = 0;
        static int check_tmp = 0;
        int i, j, SelectedRow = 0, loop_count = 0;
        static byte ee_type = 0, ee_SEL1 = 0, ee_SEL2 = 0;
        byte ee_tmp = 0;
        static byte[] Taiwan_RollingData = new byte[7];
        static string HCD900_Customer_ver = "", HCD_Reference_tmp = "", Pretest_license_tmp = "";
        bool DataChange = false, SelectedOK = false, OpenFile = false, FileZoom = false, ShowEEData = false;
        bool Program = false, Pretest = false, LicenseOK = false, NewLaibai = false;
        int Lite_Customer_SN = 0, HCD900_Customer_SN = 0, Lite_license_count = 0, HCD_Reference_license_count = 0, Pretest_license_count = 0;
        static int comboBox3_SelectedIndex = 0;
        string[] Lite_license = { }, HCD_Reference = { }, HCD_Reference_SN = { }, HCD_Reference_license = { }, Lite_ver, HCD900_ver = { }, Pretest_license = { };
        static bool ee_flag = false, ee_nodata = false, ee_overtime = false, running = false, isClearing = false, isUpdating = false;
        Form2 frm2 = new Form2();
        static Form3 frm3 = new Form3();
        Form4 frm4 = new Form4();
        Form5 frm5 = new Form5();
        Form6 frm6 = new Form6();
        OleDbConnection conn = new OleDbConnection();
        string sources_file = "", tmp_file = "", gbl_file = "", gbl_info = "", pretest_file = "", hex_file = "", hex_info = "";
        string official_img_file = "", official_img_path = "", official_mdb_file = "", official_database_file = "";
        string this_img_file = "", this_img_path = "", this_mdb_file = "", this_mdb_path = "", this_database_file = "";
        string user = "", password = "";
        byte[] Customer_FW = new byte[8];
        static Thread checkConnectThread;
        static bool wait = false, quit = false;
        static SerialPort comport = new SerialPort("COM1");
        string response;
        long this_size, this_count;
        DateTime office_mdb_DateTime, this_mdb_DateTime, office_database_DateTime, this_database_DateTime;
        string ftp_img_path, ftp_mdb_path, ftp_hex_path;
        DataTable dataTable;
        bool rollingcodedata_check = false, database_check = false, img_check = false, RollingFunction_Go = false;
        double this_ver, Official_ver;
        int Lite_Master_FW_ver, Lite_Customer_FW_ver;
        double HCD900_Master_FW_ver = 0.0, HCD900_Customer_FW_ver = 0.0;
        bool Xmodem_Flag = false;
        byte[] GBL_buffer;
        string APPDirectory, eedata_path, eedata_connString;
        string RemoteDatabase_path, RemoteDatabase_path_connString;
        string encryptionKey = "<ENCRYPTION_KEY>";
        string encryptionKey1 = "<ENCRYPTION_KEY_TXT>";
        static int Fenlavia_Menu;
        static int HCD_FreqMode, HCD_FreqChannel, HCD_StrengthValue, HCD_FreqValue, HCD_Number, HCD_Brand, HCD_Brand_Detail, HCD_Button, HCD_SN, HCD_Counter, HCD_NewSN, HCD_NewCounter, HCD_Seed, HCD_DISC, HCD_NewDISC, HCD_IncKey, HCD_Decryptkey, HCD_percent;
        static int Reproduce_Seed, Reproduce_Distributor, Reproduce_AdjuetSN, Reproduce_DISC;
        private UserControl0 MainPage = new UserControl0();
        private UserControl3 FenlaviaPage = new UserControl3();
        private UserControl3_1 FenlaviaSpainPage = new UserControl3_1();
        private UserControl3_2 TaiwanPage = new UserControl3_2();

        static byte[] datastart = { 0x55, 0xAA, 0xFA, 0xBB, 0xBB, 0xAF, 0xBA, 0xC8, 0xC8, 0xC7, 0xC7, 0xA9, 0xA9, 0xAF, 0xAF, 0xB9, 0xB9, 0xC2, 0xC2, 0xC1, 0xC1, 0xB8, 0xB8 };
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool MoveFileEx(
            string lpExistingFileName,
            string lpNewFileName,
            MoveFileFlags dwFlags);
        private bool _isToggleSwitchChanging = false;
        private const int InputDelay = 3000;
        private static System.Timers.Timer _inputTimer;
        private static System.Timers.Timer processTimer;
        private static System.Timers.Timer ButtonTimer;
        private static System.Timers.Timer FixedCodeTimer;
        private static System.Timers.Timer CheckCodeTimer;

        private System.ComponentModel.IContainer components = null;
        private Button_WOC button_WOC7;
        private JCS.ToggleSwitch toggleSwitch1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox textBox2;
        private Button_WOC button_WOC6;
        private Button_WOC button_WOC5;
        private Button_WOC button_WOC4;
        private Button_WOC button_WOC3;
        private Button_WOC button_WOC1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox1;
        private Button_WOC button_WOC2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox3;
        private Button_WOC button_WOC8;
        private System.Windows.Forms.TextBox textBox11;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column7;

        public Form1()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            InitializeComponent();

            bool isAddingControl = false;
            panel1.ControlAdded += (object sender, ControlEventArgs e) =>
            {
                if (!isAddingControl)
                {
                    isAddingControl = true;
                    panel1.Controls.Clear(); // 清除舊控件
                    panel1.Controls.Add(e.Control); // 添加新控件
                    panel1.Refresh(); // 刷新 Panel
                    isAddingControl = false;
                }
            };

            panel2.ControlAdded += (object sender, ControlEventArgs e) =>
            {
                if (!isAddingControl)
                {
                    isAddingControl = true;
                    panel2.Controls.Clear(); // 清除舊控件
                    panel2.Visible = true; // 確保 panel2 可見
                    panel2.Controls.Add(e.Control); // 添加新控件
                    panel2.Refresh(); // 刷新 Panel
                    isAddingControl = false;
                }
            };

            textBox11.TextChanged += (sender, e) =>
            {
                textBox11.Refresh(); // 刷新文本框显示
                textBox11.SelectionStart = textBox11.Text.Length; // 设置光标位置到最后
                textBox11.ScrollToCaret();
            };

            label4.TextChanged += (sender, e) =>
            {
                label4.Refresh();// 刷新文本框显示
            };

            label5.TextChanged += (sender, e) =>
            {
                label5.Refresh();// 刷新文本框显示
            };
        }

        public void Form1_Load(object sender, EventArgs e)  // 相當於 void Setup()
        {
            //--------------------------------------------------變數初始化--------------------------------------------------
            this_ver = 2.9;                                     //Version : 2.9
            Text = "Fenlavia HCD v2.9";                          //Package name : Fenlavia HCD v2.9
            StartPosition = FormStartPosition.CenterScreen;

            //--------------------------------------------------其他初始化--------------------------------------------------
            comboBox3.SelectedIndex = Properties.Settings.Default.ComboBox3;
            comboBox3_SelectedIndex = Properties.Settings.Default.ComboBox3;
            dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = Color.Peru;
            dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dataGridView1.EnableHeadersVisualStyles = false;

            //--------------------------------------------------變數初始化--------------------------------------------------
            comport = new SerialPort("COM1", 115200, Parity.None, 8, StopBits.One);
            comport.ReadBufferSize = 8192;
            sources_file = System.Windows.Forms.Application.ExecutablePath;
            tmp_file = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\tmp_update";
            APPDirectory = AppDomain.CurrentDomain.BaseDirectory;
            eedata_path = Path.Combine(APPDirectory, "lib", "EEData.mdb");
            eedata_connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + eedata_path + ";Persist Security Info=False;";

            panel1.Controls.Add(MainPage);
            panel2.Controls.Add(FenlaviaPage);
            // 訂閲MainPage的事件
            MainPage.ShowPanelRequested1 += MainPage_ShowPanelRequested1;
            MainPage.ShowPanelRequested2 += MainPage_ShowPanelRequested2;

            HCD900Page.HidePanelRequested2 += HCD900Page_HidePanelRequested2;  //訂閱事件
            HCD900Page.ShowPanelRequested1 += HCD900Page_ShowPanelRequested1;  //訂閱事件
            HCD900Page.ShowPanelRequested3 += HCD900Page_ShowPanelRequested3;  //訂閱事件
            HCD900Page.ShowPanelRequested4 += HCD900Page_ShowPanelRequested4;  //訂閱事件
            HCD900Page.ShowPanelRequested5 += HCD900Page_ShowPanelRequested5;  //訂閱事件
            HCD900Page.ShowPanelRequested6 += HCD900Page_ShowPanelRequested6;  //訂閱事件
            HCD900Page.ShowPanelRequested7 += HCD900Page_ShowPanelRequested7;  //訂閱事件
            HCD900Page.ShowPanelRequested8 += HCD900Page_ShowPanelRequested8;  //訂閱事件

            HCDLitePage.HidePanelRequested2 += HCDLitePage_HidePanelRequested2;  //訂閱事件
            HCDLitePage.ShowPanelRequested1 += HCDLitePage_ShowPanelRequested1;  //訂閱事件
            HCDLitePage.ShowPanelRequested3 += HCDLitePage_ShowPanelRequested3;  //訂閱事件

            FreqPage.DataSent += UserControl4_DataSent;
            FixedCodePage.DataSent += UserControl5_DataSent;
            RollingCodePage.DataSent += UserControl6_DataSent;
            ReproducePage.DataSent += UserControl8_DataSent;
            CustomerPage.DataSent += UserControl9_DataSent;

            _inputTimer = new Timer(InputDelay);
            _inputTimer.Elapsed += InputTimer_Tick;
            _inputTimer.AutoReset = false; // 設置為非重複
            _inputTimer.Stop(); // 初始狀態不啟動

            checkConnectThread = new Thread(() => CheckConnectInBackground(this));

            dataReceiverThread.Priority = ThreadPriority.Highest; // 設置高優先級
            dataReceiverThread.Start(); // 開始後台數據接收
            clearDataThread.Start(); // 開始後台數據清除
            checkConnectThread.Start(); // 開始後台連線檢查
            pauseEvent_Receive.Reset(); // 確保執行緒開始時是被暫停的
            pauseEvent_Clear.Reset(); // 確保執行緒開始時是被暫停的
            pauseEvent_Check.Reset(); // 確保執行緒開始時是被暫停的
        }
        
        private void Form1_Shown(object sender, EventArgs e)
        {
            try
            {
                //--------------------------------------------------韌體版本--------------------------------------------------
                string text = DownloadStringWithTimeout("http://updates.vendor.example/FenlaviaHCD/FenlaviaHCD_Ver.txt", 5000);
                Official_ver = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

                //--------------------------------------------------所有客戶授權--------------------------------------------------
                Lite_Customer_license = DownloadStringWithTimeout("http://updates.vendor.example/HCD-Lite/HCD-Lite_SN.txt", 5000);
                Lite_license = Lite_Customer_license.Split('\n');     //把每行差分成一個陣列
                Lite_license_count = Lite_license.Length;

                //--------------------------------------------------全球授權--------------------------------------------------
                HCD_Reference_tmp = DownloadStringWithTimeout("http://updates.vendor.example/updata/Reference%20Manager.d", 5000);
                HCD_Reference = HCD_Reference_tmp.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);  //把差分出來的資訊分成行
                HCD_Reference_license_count = HCD_Reference.Length;
                HCD_Reference_SN = new string[HCD_Reference_license_count];
                HCD_Reference_license = new string[HCD_Reference_license_count];

                for (int j = 0; j < HCD_Reference_license_count; j++)   // 遍歷陣列
                {
                    string item = HCD_Reference[j];                      // 獲取每行的內容
                    string[] tmp = item.Split('|');                     // 使用 '|' 作為分隔符，分解每行
                    int columnIndex = tmp.Length;                       // 獲取分隔後的欄位數量
                    if (columnIndex >= 5)                               // 確保欄位數量至少為5
                    {
                        HCD_Reference_SN[j] = tmp[3];                     // 將第4個欄位的值存到 customer_SN陣列中
                        HCD_Reference_license[j] = tmp[4];                // 將第5個欄位的值存到 customer_license陣列中
                    }
                }

                //--------------------------------------------------特殊客戶授權Pretset 較常用的客戶--------------------------------------------------
                Pretest_license_tmp = DownloadStringWithTimeout("http://updates.vendor.example/FenlaviaHCD/Pretest_SN.txt", 5000);
                Pretest_license = Pretest_license_tmp.Split('\n');     //把每行差分成一個陣列
                Pretest_license_count = Pretest_license.Length;

                //--------------------------------------------------韌體版本--------------------------------------------------
                Lite_Master_ver = DownloadStringWithTimeout("http://updates.vendor.example/HCD-Lite/HCD-Lite_Ver.txt", 5000);
                Lite_ver = Lite_Master_ver.Split('\n');     //把每行差分成一個陣列
                for(i = 0;i < 6;i++)
                {
                    Lite_ver[i] = Lite_ver[i].Substring(1, 3);
                }

                HCD900_Master_ver = DownloadStringWithTimeout("http://updates.vendor.example/updata/HCD900_Ver.txt", 5000);
                HCD900_ver = HCD900_Master_ver.Split('\n');     //把每行差分成一個陣列

                //--------------------------------------------------檢查Firmware版本及更新--------------------------------------------------
                if (Official_ver > this_ver)    //最新公版>現在的版本
                {
                    message_textbox = "Latest version : " + Official_ver + Environment.NewLine + "Your version : " + this_ver;
                    textBox11.Text = message_textbox;
                    if (Language == "中文") Tip("您的版本不是最新版本，請更新。", 2);
                    else if (Language == "English") Tip("This is not the latest version, please update.", 2);
                    else if (Language == "Español") Tip("Esta no es la última versión, por favor actualice.", 2);
                    else if (Language == "Português") Tip("Esta não é a versão mais recente, por favor atualize.", 2);
                    else if (Language == "Français") Tip("Ce n'est pas la dernière version, veuillez mettre à jour.", 2);

                    if (frm3.DialogResult == DialogResult.OK)
                    {
                        //Updata.....
                        if (Language == "中文") message_textbox = Environment.NewLine + "更新中...";
                        else if (Language == "English") message_textbox = Environment.NewLine + "Updating...";
                        else if (Language == "Español") message_textbox = Environment.NewLine + "Actualizando...";
                        else if (Language == "Português") message_textbox = Environment.NewLine + "Atualizar...";
                        else if (Language == "Français") message_textbox = Environment.NewLine + "Mise à niveau...";
                        textBox11.Text = textBox11.Text + message_textbox;
                        try
                        {
                            string targetDirectory = Application.StartupPath + "\\lib";

                            try
                            {
                                if (!Directory.Exists(targetDirectory))
                                {
                                    Directory.CreateDirectory(targetDirectory);
                                }
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                message_textbox = Environment.NewLine + "無法建立資料夾，權限不足: " + ex.Message;
                                textBox11.Text = textBox11.Text + message_textbox;
                            }
                            catch (Exception ex)
                            {
                                message_textbox = Environment.NewLine + "建立資料夾時發生錯誤: " + ex.Message;
                                textBox11.Text = textBox11.Text + message_textbox;
                            }

                            tmp_file = Path.Combine(APPDirectory, "lib", "Fenlavia HCD.exe");
                            WebClient wc = new WebClient();
                            wc.DownloadFile("http://updates.vendor.example/FenlaviaHCD/Fenlavia%20HCD.exe", tmp_file);
                            if (File.Exists(tmp_file)) //檢查暫存檔案是否正確下載
                            {
                                if (Language == "中文") Tip("更新完成。\n按下確認後，程式即將重啟。", 3);
                                else if (Language == "English") Tip("Update completed.\nAfter pressing Confirm, the program will restart.", 3);
                                else if (Language == "Español") Tip("Actualización completada.\nDespués de presionar Confirmar, el programa se reiniciará.", 3);
                                else if (Language == "Português") Tip("Atualização concluída.\nApós pressionar Confirmar, o programa será reiniciado.", 3);
                                else if (Language == "Français") Tip("Mise à jour réussie.\nAprès avoir appuyé sur Confirmer, le programme redémarrera.", 3);
                                if (frm3.DialogResult == DialogResult.OK)
                                {
                                    try  //執行
                                    {
                                        Process Delete = new Process();
                                        Delete.StartInfo = new ProcessStartInfo("cmd.exe", "/C choice /C Y /N /D Y /T 1 & Del \"" + sources_file + "\"");
                                        Delete.StartInfo.CreateNoWindow = true;
                                        Delete.StartInfo.UseShellExecute = false;
                                        Delete.Start();

                                        Process Replace = new Process();
                                        Replace.StartInfo = new ProcessStartInfo("cmd.exe", "/C choice /C Y /N /D Y /T 3 & Move \"" + tmp_file + "\" \"" + sources_file + "\"");
                                        Replace.StartInfo.CreateNoWindow = true;
                                        Replace.StartInfo.UseShellExecute = false;
                                        Replace.Start();

                                        Process Run = new Process();
                                        Run.StartInfo = new ProcessStartInfo("cmd.exe", "/C choice /C Y /N /D Y /T 4 & \"" + sources_file + "\"");
                                        Run.StartInfo.CreateNoWindow = true;
                                        Run.StartInfo.UseShellExecute = false;
                                        Run.Start();
                                        Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        message_textbox = Environment.NewLine + "Replace failed.(FenlaviaHCD) : " + ex.Message;
                                        textBox11.Text = textBox11.Text + message_textbox;
                                        if (Language == "中文") Tip("取代失敗", 2);
                                        else if (Language == "English") Tip("Replace failed.", 2);
                                        else if (Language == "Español") Tip("Reemplazo fallido.", 2);
                                        else if (Language == "Português") Tip("Falha na substituição.", 2);
                                        else if (Language == "Français") Tip("Le remplacement a échoué.", 2);
                                    }
                                }
                            }
                            else
                            {
                                if (Language == "中文") Tip("下載失敗", 2);
                                else if (Language == "English") Tip("Download failed.", 2);
                                else if (Language == "Español") Tip("La descarga falló.", 2);
                                else if (Language == "Português") Tip("Falha no download.", 2);
                                else if (Language == "Français") Tip("Le téléchargement a échoué.", 2);
                            }
                        }
                        catch (Exception ex)
                        {
                            message_textbox = Environment.NewLine + "Update failed(FenlaviaHCD) : " + ex.Message;
                            textBox11.Text = textBox11.Text + message_textbox;
                            if (Language == "中文") Tip("更新失敗", 2);
                            else if (Language == "English") Tip("Update failed.", 2);
                            else if (Language == "Español") Tip("La actualización falló.", 2);
                            else if (Language == "Português") Tip("Falha na atualização.", 2);
                            else if (Language == "Français") Tip("Échec de la mise à jour.", 2);
                        }
                    }
                }
                else    //Package更新或沒有變動
                {
                    if (Language == "中文") textBox11.Text = "Fenlavia HCD是最新版本";
                    else if (Language == "English") textBox11.Text = "Fenlavia HCD is the latest version.";
                    else if (Language == "Español") textBox11.Text = "Fenlavia HCD es la última versión.";
                    else if (Language == "Português") textBox11.Text = "Fenlavia HCD é a versão mais recente.";
                    else if (Language == "Français") textBox11.Text = "Fenlavia HCD est la dernière version.";
                }
            }
            catch (Exception ex)
            {
                message_textbox = Environment.NewLine + "Check failed(version) : " + ex.Message;
                textBox11.Text = textBox11.Text + message_textbox;
            }

            //--------------------------------------------------刪除無用的檔案--------------------------------------------------
            try
            {
                
                string targetFileName = @"C:\Users\" + SystemInformation.UserName + @"\AppData\Local\IconCache.db";

                if (File.Exists(targetFileName))
                {
                    File.Delete(targetFileName);
                }
            }
            catch (Exception)
            {
            }

            //--------------------------------------------------安裝Drivers程式--------------------------------------------------
            try
            {
                string Target_Drivers = "PL23XX";
                bool Driver_DB = IsApplicationInstalled(Target_Drivers);
                string Driver_1_file = Path.Combine(APPDirectory, "lib", "PL23XX-M_LogoDriver_Setup_4210_20240105.exe");
                if (Driver_DB)
                {
                    if (File.Exists(Driver_1_file))
                    {
                        File.Delete(Driver_1_file);
                    }
                }
                else
                {
                    if (Language == "中文") Tip("請安裝PL2303GC的驅動程式。", 2);
                    else if (Language == "English") Tip("Please install the PL2303GC driver.", 2);
                    else if (Language == "Español") Tip("Por favor, instala el controlador PL2303GC.", 2);
                    else if (Language == "Português") Tip("Por favor, instale o driver PL2303GC.", 2);
                    else if (Language == "Français") Tip("Veuillez installer le pilote PL2303GC.", 2);
                    if (frm3.DialogResult == DialogResult.OK)
                    {
                        if (Language == "中文") message_textbox = Environment.NewLine + "準備安裝PL2303GC的驅動程式...";
                        else if (Language == "English") message_textbox = Environment.NewLine + "Preparing to install the PL2303GC driver...";
                        else if (Language == "Español") message_textbox = Environment.NewLine + "Preparando la instalación del controlador PL2303GC...";
                        else if (Language == "Português") message_textbox = Environment.NewLine + "Preparando a instalação do driver PL2303GC...";
                        else if (Language == "Français") message_textbox = Environment.NewLine + "Préparation à l'installation du pilote PL2303GC...";
                        textBox11.Text = textBox11.Text + message_textbox;
                        try
                        {
                            if (!File.Exists(Driver_1_file))
                            {
                                using (WebClient wc_tmp = new WebClient())
                                {
                                    string Driver_1_Url = "http://updates.vendor.example/FenlaviaHCD/PL23XX-M_LogoDriver_Setup_4210_20240105.exe";
                                    wc_tmp.DownloadFile(Driver_1_Url, Driver_1_file);
                                }
                            }
                            
                            Process process = Process.Start(new ProcessStartInfo
                            {
                                FileName = Driver_1_file,
                                UseShellExecute = true,
                                Verb = "runas",
                            });

                            if (process != null)
                            {
                                if (Language == "中文") message_textbox = Environment.NewLine + "等待安裝結果...";
                                else if (Language == "English") message_textbox = Environment.NewLine + "Waiting for the installation result...";
                                else if (Language == "Español") message_textbox = Environment.NewLine + "Esperando el resultado de la instalación...";
                                else if (Language == "Português") message_textbox = Environment.NewLine + "Aguardando o resultado da instalação...";
                                else if (Language == "Français") message_textbox = Environment.NewLine + "En attente du résultat de l'installation...";
                                textBox11.Text = textBox11.Text + message_textbox;
                                process.WaitForExit(); // 阻塞直到安裝程式完成

                                Driver_DB = IsApplicationInstalled(Target_Drivers);
                                if (Driver_DB)
                                {
                                    if (Language == "中文") message_textbox = Environment.NewLine + "安裝成功";
                                    else if (Language == "English") message_textbox = Environment.NewLine + "Install succeeded.";
                                    else if (Language == "Español") message_textbox = Environment.NewLine + "Instalación exitosa.";
                                    else if (Language == "Português") message_textbox = Environment.NewLine + "Instalação bem-sucedida.";
                                    else if (Language == "Français") message_textbox = Environment.NewLine + "IInstallation réussie.";
                                    textBox11.Text = textBox11.Text + message_textbox;
                                }
                                else
                                {
                                    if (Language == "中文") message_textbox = Environment.NewLine + "安裝失敗";
                                    else if (Language == "English") message_textbox = Environment.NewLine + "Install failed.";
                                    else if (Language == "Español") message_textbox = Environment.NewLine + "La instalación falló.";
                                    else if (Language == "Português") message_textbox = Environment.NewLine + "Falha na instalação.";
                                    else if (Language == "Français") message_textbox = Environment.NewLine + "L'installation a échoué.";
                                    textBox11.Text = textBox11.Text + message_textbox;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            message_textbox = Environment.NewLine + "Install failed : " + ex.Message;
                            textBox11.Text = textBox11.Text + message_textbox;
                        }
                    }
                }

                Target_Drivers = "PL-2303";
                Driver_DB = IsApplicationInstalled(Target_Drivers);
                Driver_1_file = Path.Combine(APPDirectory, "lib", "PL2303_DriverInstaller_1181_20170504.exe");
                if (Driver_DB)
                {
                    if (File.Exists(Driver_1_file))
                    {
                        File.Delete(Driver_1_file);
                    }
                }
                else
                {
                    if (Language == "中文") Tip("請安裝PL2303HXD的驅動程式。", 2);
                    else if (Language == "English") Tip("Please install the PL2303HXD driver.", 2);
                    else if (Language == "Español") Tip("Por favor, instala el controlador PL2303HXD.", 2);
                    else if (Language == "Português") Tip("Por favor, instale o driver PL2303HXD.", 2);
                    else if (Language == "Français") Tip("Veuillez installer le pilote PL2303HXD.", 2);
                    if (frm3.DialogResult == DialogResult.OK)
                    {
                        if (Language == "中文") message_textbox = Environment.NewLine + "準備安裝PL2303HXD的驅動程式...";
                        else if (Language == "English") message_textbox = Environment.NewLine + "Preparing to install the PL2303HXD driver...";
                        else if (Language == "Español") message_textbox = Environment.NewLine + "Preparando la instalación del controlador PL2303HXD...";
                        else if (Language == "Português") message_textbox = Environment.NewLine + "Preparando a instalação do driver PL2303HXD...";
                        else if (Language == "Français") message_textbox = Environment.NewLine + "Préparation à l'installation du pilote PL2303HXD...";
                        textBox11.Text = textBox11.Text + message_textbox;
                        try
                        {
                            if (!File.Exists(Driver_1_file))
                            {
                                using (WebClient wc_tmp = new WebClient())
                                {
                                    string Driver_1_Url = "http://updates.vendor.example/FenlaviaHCD/PL2303_DriverInstaller_1181_20170504.exe";
                                    wc_tmp.DownloadFile(Driver_1_Url, Driver_1_file);
                                }
                            }

                            Process process = Process.Start(new ProcessStartInfo
                            {
                                FileName = Driver_1_file,
                                UseShellExecute = true,
                                Verb = "runas",
                            });
                            
                            if (process != null)
                            {
                                if (Language == "中文") message_textbox = Environment.NewLine + "等待安裝結果...";
                                else if (Language == "English") message_textbox = Environment.NewLine + "Waiting for the installation result...";
                                else if (Language == "Español") message_textbox = Environment.NewLine + "Esperando el resultado de la instalación...";
                                else if (Language == "Português") message_textbox = Environment.NewLine + "Aguardando o resultado da instalação...";
                                else if (Language == "Français") message_textbox = Environment.NewLine + "En attente du résultat de l'installation...";
                                textBox11.Text = textBox11.Text + message_textbox;
                                process.WaitForExit(); // 阻塞直到安裝程式完成

                                Driver_DB = IsApplicationInstalled(Target_Drivers);
                                if (Driver_DB)
                                {
                                    if (Language == "中文") message_textbox = Environment.NewLine + "安裝成功";
                                    else if (Language == "English") message_textbox = Environment.NewLine + "Install succeeded.";
                                    else if (Language == "Español") message_textbox = Environment.NewLine + "Instalación exitosa.";
                                    else if (Language == "Português") message_textbox = Environment.NewLine + "Instalação bem-sucedida.";
                                    else if (Language == "Français") message_textbox = Environment.NewLine + "IInstallation réussie.";
                                    textBox11.Text = textBox11.Text + message_textbox;
                                }
                                else
                                {
                                    if (Language == "中文") message_textbox = Environment.NewLine + "安裝失敗";
                                    else if (Language == "English") message_textbox = Environment.NewLine + "Install failed.";
                                    else if (Language == "Español") message_textbox = Environment.NewLine + "La instalación falló.";
                                    else if (Language == "Português") message_textbox = Environment.NewLine + "Falha na instalação.";
                                    else if (Language == "Français") message_textbox = Environment.NewLine + "L'installation a échoué.";
                                    textBox11.Text = textBox11.Text + message_textbox;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            message_textbox = Environment.NewLine + "Install failed : " + ex.Message;
                            textBox11.Text = textBox11.Text + message_textbox;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (comport.IsOpen) // 確保串口連接
                {
                    if (Lite_900 == true) comport.Write(new byte[] { 0x88, 0x88, 0x88, 0x88 }, 0, 4);
                }

                pauseEvent_Receive.Set();  // 确保执行绪在退出前未被暂停
                pauseEvent_Clear.Set();  // 确保执行绪在退出前未被暂停
                pauseEvent_Check.Set();  // 确保执行绪在退出前未被暂停

                Background_reveive = false;
                Background_clear = false;
                Backgroung_check = false;

                if (dataReceiverThread.IsAlive)
                {
                    if (!dataReceiverThread.Join(2000)) // 等待执行绪结束
                        dataReceiverThread.Abort(); // 强制终止执行绪
                }

                if (clearDataThread.IsAlive)
                {
                    if (!clearDataThread.Join(2000)) // 等待执行绪结束
                        clearDataThread.Abort(); // 强制终止执行绪
                }

                if (checkConnectThread.IsAlive)
                {
                    if (!checkConnectThread.Join(2000)) // 等待执行绪结束
                        checkConnectThread.Abort(); // 强制终止执行绪
                }
                comport.Close();    //Close port
            }
            catch (Exception)
            {

            }
            if (e.CloseReason != CloseReason.ApplicationExitCall) Application.Exit();
        }

        static string DownloadStringWithTimeout(string url, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeout; // 設置請求超時
            request.ReadWriteTimeout = timeout; // 設置讀取超時

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
