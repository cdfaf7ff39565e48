using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics; // Used for processing
using System.Windows.Forms.VisualStyles;
using System.IO.Ports;
using Microsoft.Win32;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Switches to the Freq page. Every page switch follows the same order: pause the receive
        /// loop, empty the buffer and add the page. It then sends 0x21 and waits for the reply,
        /// also sends 0x20 when leaving a page, clears LeavePage, sends the page's mode command and
        /// resumes the loop.
        /// </summary>
        private void HCD900Page_ShowPanelRequested3(object sender, EventArgs e)
        {
            if (LeavePage)
            {
                // Any Language not listed shows no prompt, and the DoubleCheck already set
                // decides.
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
                // DoubleCheck is read right after Tip(..., 4). When it is false, the menu is
                // refreshed, nothing is sent and the receive loop is never paused.
                if (!DoubleCheck)
                {
                    HCD900Page.RefreshMenu();
                    return;
                }
            }
            // Must come before the writes below, or the background loop could read the reply bytes
            // this method waits for.
            pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
            allReceivedData.Clear();
            NowPage = "Freq";

            panel2.Controls.Add(FreqPage);
            Fenlavia_Menu = 1;
            FreqPage.Reset();
            // Stale bytes are discarded so they cannot satisfy the 7-byte wait early.
            comport.DiscardInBuffer();
            // 0x21 + 0x00 + 0xDF wraps to 0, the checksum rule the parser applies to incoming
            // frames.
            comport.Write(new byte[] { 0x55, 0x55, 0x21, 0x00, 0xDF, 0x04 }, 0, 6);
            // The reply is waited for but not examined; a null after 500 ms does not stop the
            // switch.
            byte[] rtn = ReceiveByteDataWithTimeout(500, 0x07);


            if (LeavePage)
            {
                comport.DiscardInBuffer();
                comport.Write(new byte[] { 0x55, 0x55, 0x20, 0x00, 0xE0, 0x04 }, 0, 6);
                rtn = ReceiveByteDataWithTimeout(500, 0x07);
            }
            LeavePage = false;
            comport.DiscardInBuffer();
            // The reply to this mode command is not awaited here.
            comport.Write(new byte[] { 0x55, 0x55, 0x11, 0x00, 0xEF, 0x04 }, 0, 6);
            comport.DiscardInBuffer();
            pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            // Only the Freq page sets pauseEvent_Clear; every other page resets it.
            pauseEvent_Clear.Set();
        }

        private void HCD900Page_ShowPanelRequested4(object sender, EventArgs e)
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
            pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
            allReceivedData.Clear();
            NowPage = "FixedCode";

            panel2.Controls.Add(FixedCodePage);
            Fenlavia_Menu = 2;
            FixedCodePage.Reset(Customer_Boot);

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
            // Fenlavia Spain gets a different mode command for this page.
            if (Customer_Boot == "Fenlavia Spain")
                comport.Write(new byte[] { 0x55, 0x55, 0x14, 0x00, 0xEC, 0x04 }, 0, 6);
            else
                comport.Write(new byte[] { 0x55, 0x55, 0x12, 0x00, 0xEE, 0x04 }, 0, 6);
            // This reply is awaited before the loop resumes, so it does not reach the parser.
            rtn = ReceiveByteDataWithTimeout(500, 0x07);
            comport.DiscardInBuffer();
            pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            pauseEvent_Clear.Reset();
        }
        private void HCD900Page_ShowPanelRequested5(object sender, EventArgs e)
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
            // Without RollingFunction_Go the page is not opened, but the resume steps at the end
            // still run.
            if (RollingFunction_Go)
            {
                pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
                allReceivedData.Clear();
                NowPage = "RollingCode";

                panel2.Controls.Add(RollingCodePage);
                Fenlavia_Menu = 3;
                RollingCodePage.Reset(Customer_Boot, HCD900_Customer_ver);
                // When Reproduce_flag is set, the 0x21/0x20 exchange is skipped and only the mode
                // command is sent.
                if (Reproduce_flag == false)
                {
                    comport.DiscardInBuffer();
                    comport.Write(new byte[] { 0x55, 0x55, 0x21, 0x00, 0xDF, 0x04 }, 0, 6);
                    byte[] rtn = ReceiveByteDataWithTimeout(500, 0x07);
                    if (LeavePage)
                    {
                        comport.DiscardInBuffer();
                        comport.Write(new byte[] { 0x55, 0x55, 0x20, 0x00, 0xE0, 0x04 }, 0, 6);
                        rtn = ReceiveByteDataWithTimeout(500, 0x07);
                    }
                    
                }
                LeavePage = false;
                comport.DiscardInBuffer();
                comport.Write(new byte[] { 0x55, 0x55, 0x13, 0x00, 0xED, 0x04 }, 0, 6);
                byte[] return2 = ReceiveByteDataWithTimeout(500, 0x07);
            }
            else
            {
                if (Language == "中文")
                    Tip("您的電腦不支援此功能。", 1);
                else if (Language == "English")
                    Tip("Your computer does not support this function.", 1);
                else if (Language == "Español")
                    Tip("Su computadora no admite esta función.", 1);
                else if (Language == "Português")
                    Tip("O seu computador não suporta esse recurso.", 1);
                else if (Language == "Français")
                    Tip("Votre ordinateur ne prend pas en charge cette fonctionnalité.", 1);
                HCD900Page.RefreshMenu();
            }
            // Reached on both branches; on the unsupported branch pauseEvent_Receive was never
            // reset.
            comport.DiscardInBuffer();
            pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            pauseEvent_Clear.Reset();
        }
        private void HCD900Page_ShowPanelRequested6(object sender, EventArgs e)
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
            pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
            allReceivedData.Clear();
            NowPage = "CheckCode";

            panel2.Controls.Add(CheckCodePage);
            Fenlavia_Menu = 4;
            
            CheckCodePage.Reset();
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
            if (Customer_Boot == "Fenlavia Spain")
                comport.Write(new byte[] { 0x55, 0x55, 0x12, 0x00, 0xEE, 0x04 }, 0, 6);
            else
                comport.Write(new byte[] { 0x55, 0x55, 0x15, 0x00, 0xEB, 0x04 }, 0, 6);
            comport.DiscardInBuffer();
            pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            pauseEvent_Clear.Reset();
        }
        private void HCD900Page_ShowPanelRequested7(object sender, EventArgs e)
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
            if (RollingFunction_Go)
            {
                pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
                allReceivedData.Clear();
                NowPage = "Reproduce";

                panel2.Controls.Add(ReproducePage);
                Fenlavia_Menu = 5;
                ReproducePage.Customer(Customer_Boot);
                ReproducePage.Reset();
                comport.DiscardInBuffer();
                comport.Write(new byte[] { 0x55, 0x55, 0x21, 0x00, 0xDF, 0x04 }, 0, 6);
                byte[] FreqID = ReceiveByteDataWithTimeout(500, 0x07);
                if (LeavePage)
                {
                    comport.DiscardInBuffer();
                    comport.Write(new byte[] { 0x55, 0x55, 0x20, 0x00, 0xE0, 0x04 }, 0, 6);
                    FreqID = ReceiveByteDataWithTimeout(500, 0x07);
                }
                
                LeavePage = false;
                if (Customer_Boot == "Fenlavia Spain")
                    comport.Write(new byte[] { 0x55, 0x55, 0x15, 0x00, 0xEB, 0x04 }, 0, 6);
                else
                    comport.Write(new byte[] { 0x55, 0x55, 0x16, 0x00, 0xEA, 0x04 }, 0, 6);
            }
            else
            {
                if (Language == "中文")
                    Tip("您的電腦不支援此功能。", 1);
                else if (Language == "English")
                    Tip("Your computer does not support this function.", 1);
                else if (Language == "Español")
                    Tip("Su computadora no admite esta función.", 1);
                else if (Language == "Português")
                    Tip("O seu computador não suporta esse recurso.", 1);
                else if (Language == "Français")
                    Tip("Votre ordinateur ne prend pas en charge cette fonctionnalité.", 1);
                HCD900Page.RefreshMenu();
            }
            comport.DiscardInBuffer();
            pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            pauseEvent_Clear.Reset();
        }
        private void HCD900Page_ShowPanelRequested8(object sender, EventArgs e)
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
            pauseEvent_Receive.Reset(); // 暫停訊息接收的背景執行緒
            allReceivedData.Clear();
            NowPage = "Customer";

            panel2.Controls.Add(CustomerPage);
            // No mode command follows for this page, only the 0x21/0x20 exchange.
            Fenlavia_Menu = 99;

            CustomerPage.Reset();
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

            pauseEvent_Receive.Set(); // 恢復訊息接收的背景執行緒
            pauseEvent_Clear.Reset();
        }


        private void HCDLitePage_ShowPanelRequested1(object sender, EventArgs e)
        {
            // Any Customer_Boot other than the two named values gets FenlaviaPage.
            if (Customer_Boot == "Fenlavia Spain")
                panel2.Controls.Add(FenlaviaSpainPage);
            else if (Customer_Boot == "Taiwan")
                panel2.Controls.Add(TaiwanPage);
            else
                panel2.Controls.Add(FenlaviaPage);
        }
        private void HCDLitePage_HidePanelRequested2(object sender, EventArgs e)
        {
            panel2.Visible = false;
            panel2.Controls.Clear();
        }
        private void HCDLitePage_ShowPanelRequested3(object sender, EventArgs e)
        {
            panel2.Controls.Add(FreqPage);
        }

        /// <summary>
        /// Polls every 50 ms until at least length bytes are buffered, then returns all bytes
        /// present, which may be more than length. It returns null on timeout. A reply can take up
        /// to about timeoutMilliseconds + 50 ms to be seen.
        /// </summary>
        private byte[] ReceiveByteDataWithTimeout(int timeoutMilliseconds, int length)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            byte[] receivedData = new byte[comport.ReadBufferSize];
            int bytesRead = 0;

            while (stopwatch.ElapsedMilliseconds < timeoutMilliseconds)
            {
                int bytesToRead = comport.BytesToRead;
                if (bytesToRead >= length)
                {
                    bytesRead = comport.Read(receivedData, 0, bytesToRead);
                    byte[] trimmedData = new byte[bytesRead];
                    Array.Copy(receivedData, trimmedData, bytesRead);
                    return trimmedData;
                }
                System.Threading.Thread.Sleep(50);
            }
            // 返回null表示超时未收到任何数据
            return null;
        }
        /// <summary>
        /// Never returns early: it reads for the whole timeout and returns an empty array, not
        /// null, when nothing arrived.
        /// </summary>
        private byte[] ReceiveByteDataWithTimeout2(int timeoutMilliseconds)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            byte[] receivedData = new byte[comport.ReadBufferSize];
            int bytesRead = 0;
            List<byte> allData = new List<byte>();

            while (stopwatch.ElapsedMilliseconds < timeoutMilliseconds)
            {
                int bytesToRead = comport.BytesToRead;

                // 如果緩衝區有資料，則讀取
                if (bytesToRead > 0)
                {
                    bytesRead = comport.Read(receivedData, 0, Math.Min(bytesToRead, receivedData.Length));

                    // 將數據添加到所有資料中
                    for (int i = 0; i < bytesRead; i++)
                    {
                        allData.Add(receivedData[i]);
                    }
                }
            }

            return allData.ToArray();
        }

        /// <summary>
        /// Runs on its own thread until Background_reveive goes false. Frames for the Freq page are
        /// parsed here as soon as bytes arrive. For every other page, parsing is left to
        /// processTimer, which fires once the port has been quiet for 100 ms.
        /// </summary>
        private static void ReceiveDataInBackground()
        {
            int i = 0; // 儲存接收資料中識別符號位置，用來驗證數值是否正確與中斷迴圈使用
            int j = 0; // 儲存識別符號結尾主接收索引
            int bytesReceived;

            running = false;

            // 初始化計時器: 100 毫秒間隔，只觸發一次
            processTimer = new System.Timers.Timer(100);
            processTimer.Elapsed += ProcessTimerElapsed;
            processTimer.AutoReset = false; // 只觸發一次

            // 初始化按鈕計時器: 0.5 秒間隔，只觸發一次
            ButtonTimer = new System.Timers.Timer(500);
            ButtonTimer.Elapsed += ButtonTimerElapsed;
            ButtonTimer.AutoReset = false; // 只觸發一次
            ButtonTimer.Stop();


            while (Background_reveive)
            {
                // Blocks while a page handler holds pauseEvent_Receive reset, so the handler's own
                // request and reply are not consumed by this loop. A reset takes effect only when
                // the loop next reaches this line.
                pauseEvent_Receive.WaitOne(); // 阻塞執行緒，等待信號讓操作繼續

                if (!comport.IsOpen)
                    continue;

                try
                {

                    bytesReceived = comport.BytesToRead;

                    if (bytesReceived == 0)
                    {
                        // Starts the one-shot processTimer only after bytes arrived and then
                        // stopped. While ProcessTimerElapsed is working, running is true, which
                        // keeps the timer from being started again. Freq is excluded because its
                        // frames are parsed further down in this loop.
                        if (dataReceivedRecently && NowPage != "Freq" && running == false)
                        {
                            // 沒有新的數據時，重設計時器
                            processTimer.Start(); // 啟動計時器
                            dataReceivedRecently = false;
                        }
                        System.Threading.Thread.Sleep(100);// 等待一段時間再檢查是否有數據進來
                        // Every arrival below stops this timer, so the buttons are enabled again
                        // only after an idle stretch of at least 0.5 s.
                        ButtonTimer.Start();
                        continue;
                    }
                    ButtonTimer.Stop();

                    byte[] rtn = new byte[bytesReceived];
                    comport.Read(rtn, 0, bytesReceived);

                    // 將接收到的資料添加到緩衝區
                    lock (allReceivedData)
                        allReceivedData.AddRange(rtn);
                    dataReceivedRecently = true;
                    processTimer.Stop(); // 停止計時器


                    // Buttons on both pages stay disabled while bytes are arriving;
                    // ButtonTimerElapsed or the end of the Freq parse enables them again.
                    HCD900Page.ButtonDo(false);
                    FixedCodePage.ButtonDo(false);
                    if (NowPage == "Freq")
                    {
                        // 安全地處理資料
                        lock (allReceivedData)
                        while (allReceivedData.Count > 5)
                        {
                            quit = false;
                            // next_tmp is where the previous scan stopped; it goes back to 0 when
                            // it lies past the last place a header could start.
                            if (next_tmp > allReceivedData.Count - 5)
                                next_tmp = 0;

                            // 使用臨時變數處理迴圈，避免多執行緒問題
                            int scan_from = next_tmp;
                            for (i = next_tmp; i <= allReceivedData.Count - 5; i++)
                            {
                                // 確保尋找資料的開頭是 0x55 0x55 和訪問點
                                if (allReceivedData[i] == 0x55 && allReceivedData[i + 1] == 0x55 && allReceivedData[i + 2] == 0x01)
                                {
                                    // A frame starts 0x55 0x55 0x01 and ends with a checksum byte
                                    // followed by 0x04. Starting the sum at 1 counts the 0x01, so
                                    // the checksum makes 0x01 plus all data bytes wrap to 0. For
                                    // example, with 55 55 01 10 20 the sum is 0x31 and the
                                    // checksum is 0xCF.
                                    int changeline = 0;
                                    j = i + 3; // 往下繼續尋找是否為訊息結尾
                                    next_tmp = j;
                                    byte checksum = 1;
                                    bool EndMatch = false;
                                    // j stops at Count-2 so that j+1 can always be read.
                                    while (j <= allReceivedData.Count - 2)
                                    {
                                        if (j >= allReceivedData.Count - 1)
                                        {
                                            break;
                                        }
                                        // In this parser a 0x05 followed by anything but 0x05 is a
                                        // line-break marker. It is counted in changeline and left
                                        // out of the sum, while the byte after it is summed as
                                        // data.
                                        if (allReceivedData[j] == 0x05 && allReceivedData[j + 1] != 0x05)
                                        {
                                            changeline++;
                                        }
                                        else
                                        {
                                            byte expected_checksum = (byte)(0 - checksum);
                                            byte current = allReceivedData[j];
                                            byte next = allReceivedData[j + 1];
                                            if (current == expected_checksum && next == 0x04)
                                            {
                                                // 確認checksum和 結尾 資料正確 //
                                                EndMatch = true;
                                                next_tmp = 0;
                                                break; // 找到結尾標記後退出內層迴圈
                                            }
                                            checksum += allReceivedData[j];
                                        }
                                        j = j + 1;
                                    }
                                    if (EndMatch)
                                    {
                                        // 創建無換行和結尾標記的數據包 //
                                        byte[] backup = new byte[j - i + 2 - changeline];
                                        int len = 0;
                                        for (int k = i; k <= j + 1; k++)
                                        {
                                            // Each 0x05 is dropped and the byte after it is copied
                                            // in its place, matching the changeline count.
                                            if (allReceivedData[k] == 0x05)
                                            {
                                                k++;
                                            }
                                            backup[len++] = allReceivedData[k];
                                        }


                                        ProcessReceivedData(backup);
                                        // 移除已處理的資料
                                        if (i >= 0 && (j + 2 - i) <= allReceivedData.Count)
                                        {
                                            try
                                            {
                                                // The raw bytes are removed, 0x05 markers included,
                                                // so the count is j+2-i rather than backup.Length.
                                                allReceivedData.RemoveRange(i, j + 2 - i);
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine(string.Format("索引範圍應該要正確，但還是錯誤: i={0}, j={1}, allReceivedData.Count={2}", i, j, allReceivedData.Count));
                                                allReceivedData.Clear();
                                                Console.WriteLine("已清除全部資料");
                                                next_tmp = 0;
                                            }

                                        }
                                        else
                                        {
                                            // 發現索引範圍錯誤，除錯用
                                            Console.WriteLine(string.Format("索引範圍錯誤: i={0}, j={1}, allReceivedData.Count={2}", i, j, allReceivedData.Count));
                                            allReceivedData.Clear();
                                            Console.WriteLine("已清除全部資料");
                                            next_tmp = 0;
                                        }
                                        // While Taiwan_RollingAuto is set, only one packet is
                                        // handled per pass.
                                        if (Taiwan_RollingAuto == true)
                                        {
                                            quit = true;
                                        }
                                        break; // 解析完一個包後退出內層迴圈以避免無限迴圈
                                    }
                                    else
                                    {
                                        // A header without a valid end yet means the frame is
                                        // still arriving, so scanning stops until more bytes come
                                        // in.
                                        quit = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (i >= allReceivedData.Count - 5 || next_tmp > allReceivedData.Count - 5)
                                        next_tmp = 0;
                                }
                            }

                            // A scan from the start that found no header leaves nothing to parse.
                            if (scan_from == 0 && i > allReceivedData.Count - 5)
                                quit = true;
                            // 根据需要结束外层循环
                            if (quit)
                            {
                                break;
                            }

                        }
                        HCD900Page.ButtonDo(true);
                        FixedCodePage.ButtonDo(true);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("接收資料發生錯誤: " + ex.Message);
                }
                System.Threading.Thread.Sleep(50); // 稍等避免CPU耗用過高
            }
        }

        /// <summary>
        /// Fired once by processTimer, on a thread-pool thread, after 100 ms with no new bytes. It
        /// parses every complete frame left in allReceivedData for pages other than Freq.
        /// </summary>
        static private void ProcessTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            int i = 0;
            int j = 0;

            try
            {
                // 安全地處理資料
                lock (allReceivedData)
                while (allReceivedData.Count > 5)
                {
                    quit = false;
                    // Keeps the background loop from starting processTimer again while this runs.
                    running = true;
                    if (next_tmp > allReceivedData.Count - 5)
                        next_tmp = 0;

                    // 使用臨時變數處理迴圈，避免多執行緒問題
                    int scan_from = next_tmp;
                    for (i = next_tmp; i <= allReceivedData.Count - 5; i++)
                    {
                        // 確保尋找資料的開頭是 0x55 0x55 和訪問點
                        if (i <= allReceivedData.Count - 5 && allReceivedData[i] == 0x55 && allReceivedData[i + 1] == 0x55 && allReceivedData[i + 2] == 0x01)
                        {
                            int changeline = 0;
                            j = i + 3; // 往下繼續尋找是否為訊息結尾
                            next_tmp = j;
                            byte checksum = 1;
                            bool EndMatch = false;
                            while (j <= allReceivedData.Count - 2)
                            {
                                if (j >= allReceivedData.Count - 1)
                                {
                                    break;
                                }
                                // Here 0x05 is an escape. If the two bytes after it are the
                                // checksum and 0x04, the frame ends. An escaped 0x05, 0x04 or 0x55
                                // is summed as data and stepped over, so it cannot be taken for a
                                // header or the end mark. An 05 with one byte after it is a frame
                                // still arriving. Any other byte after 05 is summed as data, and
                                // the 05 is counted in changeline because the copy below drops it.
                                if (allReceivedData[j] == 0x05)
                                {
                                    if (j + 2 >= allReceivedData.Count)
                                        break;
                                    byte expected_checksum1 = (byte)(0 - checksum);
                                    byte current1 = allReceivedData[j + 1];
                                    byte next1 = allReceivedData[j + 2];
                                    if (current1 == expected_checksum1 && next1 == 0x04)
                                    {
                                        EndMatch = true;
                                        next_tmp = 0;
                                        break; // 找到結尾標記後退出內層迴圈
                                    }
                                    else
                                    {
                                        // 05後面不是05或04代表checksum有可能會是05 或是後面接著就是結尾的情況 //
                                        if (!(allReceivedData[j + 1] != 0x05 && allReceivedData[j + 1] != 0x04) || allReceivedData[j + 1] == 0x55)
                                        {
                                            checksum += allReceivedData[j + 1];
                                            j++;
                                            changeline++;
                                        }
                                        else
                                            changeline++;

                                    }
                                }
                                else
                                {
                                    byte expected_checksum = (byte)(0 - checksum);
                                    byte current = allReceivedData[j];
                                    byte next = allReceivedData[j + 1];
                                    if (current == expected_checksum && next == 0x04)
                                    {
                                        // 確認checksum和 結尾 資料正確 //
                                        EndMatch = true;
                                        next_tmp = 0;
                                        break; // 找到結尾標記後退出內層迴圈
                                    }
                                    checksum += allReceivedData[j];
                                }
                                j = j + 1;
                            }
                            if (EndMatch)
                            {
                                // 創建無換行和結尾標記的數據包 //
                                byte[] backup = new byte[j - i + 2 - changeline];
                                int len = 0;
                                for (int k = i; k <= j + 1; k++)
                                {
                                    if (allReceivedData[k] == 0x05)
                                    {
                                        k++;
                                    }
                                    backup[len++] = allReceivedData[k];
                                }
                                ProcessReceivedData(backup);
                                // 移除已處理的資料
                                if (i >= 0 && (j + 2 - i) <= allReceivedData.Count)
                                {
                                    try
                                    {
                                        allReceivedData.RemoveRange(i, j + 2 - i);
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(string.Format("索引範圍應該要正確，但還是錯誤: i={0}, j={1}, allReceivedData.Count={2}", i, j, allReceivedData.Count));
                                        allReceivedData.Clear();
                                        Console.WriteLine("已清除全部資料");
                                        next_tmp = 0;
                                    }

                                }
                                else
                                {
                                    // 發現索引範圍錯誤，除錯用
                                    Console.WriteLine(string.Format("索引範圍錯誤: i={0}, j={1}, allReceivedData.Count={2}", i, j, allReceivedData.Count));
                                    allReceivedData.Clear();
                                    Console.WriteLine("已清除全部資料");
                                    next_tmp = 0;
                                }
                                if (Taiwan_RollingAuto == true)
                                {
                                    quit = true;
                                }
                                break; // 解析完一個包後退出內層迴圈以避免無限迴圈
                            }
                            else
                            {
                                quit = true;
                                break;
                            }
                        }
                        else
                        {
                            if (i >= allReceivedData.Count - 5 || next_tmp > allReceivedData.Count - 5)
                                next_tmp = 0;
                        }
                    }

                    // A scan from the start that found no header leaves nothing to parse.
                    if (scan_from == 0 && i > allReceivedData.Count - 5)
                        quit = true;
                    // 根据需要结束外层循环
                    if (quit)
                    {
                        break;
                    }

                }
            }
            catch (IndexOutOfRangeException ex)
            {
                Console.WriteLine("Index out of range: " + ex.Message);
            }
            // 处理台湾遥控的讯息code
            if (Taiwan_RollingAuto == true)
            {
                allReceivedData.Clear();
                comport.Write(Taiwan_RollingData, 0, Taiwan_RollingData.Length);
                System.Threading.Thread.Sleep(50);
                Taiwan_RollingAuto = false;
            }
            // 处理完所有的数据后，停止计时器
            _inputTimer.Stop();

            // 如果还有剩余的数据，重新启动计时器
            if (allReceivedData.Count > 0)
            {
                running = true;
                ResetInputTimer();
            }
            else
                running = false;
        }

        /// <summary>
        /// Runs after 0.5 s with no arrivals and enables the buttons of both pages again.
        /// </summary>
        private static void ButtonTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ButtonTimer.Stop();
            HCD900Page.ButtonDo(true);
            FixedCodePage.ButtonDo(true);
        }
    }
}
