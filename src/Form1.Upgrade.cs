/*
 * Runs a firmware update for one of two device families, chosen by Lite_900. For the Lite family
 * it downloads a .gbl image over HTTP, handshakes over the serial port and sends the image in
 * 128-byte XMODEM-CRC blocks. For the other family it looks for a hex file in an FTP directory
 * listing, turns it into bytes with DownloadHexFile and ParseHexFile, and sends it in escaped,
 * checksummed 256-byte frames, waiting for an acknowledgement after each one. Both paths share
 * comport, the OpenFile flag and textBox11 for progress and error text in the selected Language.
 * Both end by re-running toggleSwitch1_CheckedChanged, the second path only when the device's
 * final reply matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Net; 


namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Click handler that runs the whole update synchronously: the download, the serial
        /// handshake and the transfer all happen inside this call. Only Lite_900 decides which
        /// branch runs.
        /// </summary>
        private void button_WOC7_Click(object sender, EventArgs e)
        {
            if (Lite_900)
            {
                string newFW_ver = "";
                try
                {
                    // The file name comes from Customer_FW[0], where 0x60 to 0x64 each pick a
                    // prefix, and from the three decimal digits of Lite_Master_FW_ver: a
                    // whole-number value of 512 gives _5.1.2.gbl and 300 gives _3.0.0.gbl. Any
                    // other first byte leaves gbl_info holding its earlier value, so the download
                    // uses that earlier URL.
                    if (Customer_FW[0] == 0x60) gbl_info = "http://firmware.example/HCD-Lite/Release/IW_" + Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver %100)/10 + "." + Lite_Master_FW_ver %10+ ".gbl";
                    else if (Customer_FW[0] == 0x61) gbl_info = "http://firmware.example/HCD-Lite/Release/MHZ_" + Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver % 100) / 10 + "." + Lite_Master_FW_ver % 10 + ".gbl";
                    else if (Customer_FW[0] == 0x62) gbl_info = "http://firmware.example/HCD-Lite/Release/SYVELIX_" + Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver % 100) / 10 + "." + Lite_Master_FW_ver % 10+ ".gbl";
                    else if (Customer_FW[0] == 0x63) gbl_info = "http://firmware.example/HCD-Lite/Release/Taiwan_" + Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver % 100) / 10 + "." + Lite_Master_FW_ver % 10+ ".gbl";
                    else if (Customer_FW[0] == 0x64) { 
                        // For 0x64 the NewFendavio flag chooses between two prefixes that share
                        // the same version suffix.
                        if(NewFendavio) gbl_info = "http://firmware.example/HCD-Lite/Release/NewFendavio_" + Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver % 100) / 10 + "." + Lite_Master_FW_ver % 10+ ".gbl";
                        else gbl_info = "http://firmware.example/HCD-Lite/Release/Fendavio_" + Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver % 100) / 10 + "." + Lite_Master_FW_ver % 10+ ".gbl";
                    }

                    // The WebClient is disposed right after the single DownloadData call. A
                    // network or HTTP error throws into the catch below, which clears OpenFile so
                    // that no serial traffic follows.
                    using (WebClient web = new WebClient())
                    GBL_buffer = web.DownloadData(gbl_info);
                    // OpenFile is set only after the download has returned, so it also means the
                    // image is held in GBL_buffer.
                    OpenFile = true;
                    //如果最低版號最後一位數是0,就不用顯示,ex. 3.0.0 -> 3.0; 5.0.3 -> 5.0.3
                    if (Lite_Master_FW_ver % 10 == 0) newFW_ver = (Lite_Master_FW_ver / 100) + "." + (Lite_Master_FW_ver % 100) / 10;
                    else newFW_ver = Lite_Master_FW_ver / 100 + "." + (Lite_Master_FW_ver % 100) / 10 + "." + Lite_Master_FW_ver % 10;
                }
                catch (Exception t)
                {
                    // Only these five Language values produce a message. Any other value leaves
                    // textBox11 and the tip unchanged, though OpenFile is still cleared.
                    if (Language == "中文")
                    {
                        textBox11.Text = "更新失敗。" + t.Message;
                        Tip("更新失敗。" + t.Message, 2);
                    }
                    else if (Language == "English")
                    {
                        textBox11.Text = "Update failed." + t.Message;
                        Tip("Update failed." + t.Message, 2);
                    }
                    else if (Language == "Español")
                    {
                        textBox11.Text = "Fallo en la actualización." + t.Message;
                        Tip("Fallo en la actualización." + t.Message, 2);
                    }
                    else if (Language == "Português")
                    {
                        textBox11.Text = "Falha na atualização." + t.Message;
                        Tip("Falha na atualização." + t.Message, 2);
                    }
                    else if (Language == "Français")
                    {
                        textBox11.Text = "Échec de la mise à jour." + t.Message;
                        Tip("Échec de la mise à jour." + t.Message, 2);
                    }
                    OpenFile = false;

                }
                if (OpenFile)
                {
                    Xmodem_Flag = false;    //每次都要重新握手
                    try
                    {
                        if (Language == "中文") textBox11.Text = "載入資料中";
                        else if (Language == "English") textBox11.Text = "Loading...";
                        else if (Language == "Español") textBox11.Text = "Cargando datos...";
                        else if (Language == "Português") textBox11.Text = "Carregando dados...";
                        else if (Language == "Français") textBox11.Text = "Chargement des données...";
                        // The handshake writes the first four bytes of Customer_FW, waits a fixed
                        // 50 ms and reads only what has already arrived. A reply without
                        // "HCD-Lite" in it by then leaves Xmodem_Flag false, and no transfer takes
                        // place.
                        comport.DiscardInBuffer();
                        comport.Write(Customer_FW, 0, 4);
                        System.Threading.Thread.Sleep(50);
                        string message = comport.ReadExisting();
                        if (message.Contains("HCD-Lite"))
                        {
                            // The second discard drops the identification text before "1" is sent,
                            // so ReadTo sees only the answer to that command.
                            comport.DiscardInBuffer();
                            comport.Write("1");
                            // ReadTo blocks until the NUL-then-'C' pair arrives; in XMODEM-CRC the
                            // receiver asks for the first block by sending 'C'. The transfer is
                            // allowed only if the text before the pair contains "begin". A timeout
                            // or port error lands in the empty catch and keeps Xmodem_Flag false.
                            string receive = comport.ReadTo("\0C");
                            textBox11.Text = receive;//Xmodem begin when board not send error command message.
                            if (receive.Contains("begin"))
                            {
                                textBox11.Text = receive;
                                Xmodem_Flag = true;
                            }
                            else Xmodem_Flag = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else Xmodem_Flag = false;
                if (Xmodem_Flag)
                {
                    byte[] all = GBL_buffer;
                    // The image is padded with 0x1A bytes to a whole number of 128-byte blocks,
                    // and the outer % 128 means an exact multiple gets no padding. Example: 300
                    // bytes gives 300 % 128 = 44, so 84 padding bytes make a 384-byte file of 3
                    // blocks.
                    int file_process_num = (128 - all.Length % 128) % 128;
                    byte[] append = new byte[file_process_num];
                    if (file_process_num != 0)
                    {
                        for (int i = 0; i < file_process_num; i++) append[i] = 0x1A;
                    }
                    byte[] Final_File = new byte[all.Length + append.Length];
                    all.CopyTo(Final_File, 0);
                    append.CopyTo(Final_File, all.Length);
                    // Last_Block counts the blocks still to send, and total_Block keeps the
                    // starting count for the progress figure. iii is the zero-based block index
                    // into Final_File, while i is the one-byte block number sent on the wire.
                    int Last_Block = (Final_File.Length / 128);
                    int i_head = 0;
                    int iii = 0;
                    int err = 0;
                    int total_Block = Last_Block;
                    byte[] send_head = new byte[1]; byte[] send_head_result = new byte[1];
                    // These two single bytes are written after the last block; 0x04 is the XMODEM
                    // end-of-transmission byte.
                    send_head[0] = 0x04;
                    send_head_result[0] = 0x17;
                    try
                    {
                        do
                        {
                            // The block number starts at 1 and, being a byte, wraps from 0xFF to
                            // 0, since XMODEM numbers blocks modulo 256. The loop ends only
                            // through the break after the last block or through an exception.
                            for (byte i = 0x01; i <= 0xFF; i++, iii++)
                            {
                                Last_Block -= 1;
                                comport.DiscardInBuffer();
                                // Each block is sent as SOH (0x01), then the block number and its
                                // complement 0xFF - i, then the 128 data bytes at offset iii *
                                // 128, then a two-byte CRC.
                                byte[] head = new byte[3] { 0x01, Convert.ToByte(i), Convert.ToByte(0xFF - i) };
                                comport.Write(head, 0, 3);
                                comport.Write(Final_File, (iii) * 128, 128);
                                //CRC
                                UInt16 calculateCrc = 0;
                                // This is CRC-16 with polynomial 0x1021, initial value 0 and
                                // most-significant bit first, the XMODEM-CRC checksum. Each data
                                // byte is XORed into the high half and then shifted through eight
                                // bit steps.
                                for (int index = 0; index < 128; index++)
                                {
                                    calculateCrc = (ushort)(calculateCrc ^ (Final_File[index + (iii) * 128] << 8));
                                    for (int i_bit = 0; i_bit < 8; i_bit++)
                                    {
                                        if ((calculateCrc & 0x8000) != 0) calculateCrc = (ushort)((calculateCrc << 1) ^ 0x1021);
                                        else calculateCrc <<= 1;
                                    }
                                }
                                // The CRC goes out high byte first, after the data it covers.
                                byte[] CRC = new byte[2] { (byte)(calculateCrc >> 8), (byte)(calculateCrc & 0xFF) };
                                //CRC FIN
                                comport.Write(CRC, 0, 2);
                                // The loop waits for the ACK byte 0x06 before sending the next
                                // block. Bytes that arrive ahead of it are returned in receive but
                                // not examined, and a read timeout throws to the catch that
                                // reports the failure.
                                string receive = comport.ReadTo("\u0006");            //讀取接收到的資料。
                                i_head += 1;
                                // Progress is acknowledged blocks over total blocks, shown as a
                                // whole percent. After 3 of 12 blocks this is 0.25, displayed as
                                // about 25 %.
                                double percentage = Convert.ToDouble(i_head) / Convert.ToDouble(total_Block);
                                string percent = percentage.ToString("p0");
                                           if (Language == "中文") message_textbox = "最新版本為 " + newFW_ver + Environment.NewLine + "更新中..." + Environment.NewLine + "已完成：" + percent;
                                           else if (Language == "English") message_textbox = "Latest Version is " + newFW_ver + Environment.NewLine + "Updating program..." + Environment.NewLine + "Completed : " + percent;
                                           else if (Language == "Español") message_textbox = "La última versión es " + newFW_ver + Environment.NewLine + "Actualizando..." + Environment.NewLine + "Completo : " + percent;
                                           else if (Language == "Português") message_textbox = "A versão mais recente é " + newFW_ver + Environment.NewLine + "Atualizando..." + Environment.NewLine + "Completo : " + percent;
                                           else if (Language == "Français") message_textbox = "La dernière version est " + newFW_ver + Environment.NewLine + "Mise à jour..." + Environment.NewLine + "Terminé : " + percent;
                                           textBox11.Text = message_textbox;
                                           // When the countdown reaches zero, the end byte is
                                           // sent, then the second trailing byte 50 ms later, and
                                           // the break leaves the for loop. The do-while then
                                           // stops because Last_Block is no longer positive.
                                           if (Last_Block == 0)
                                           {
                                               comport.Write(send_head, 0, 1);//end of file
                                               Thread.Sleep(50);
                                               comport.Write(send_head_result, 0, 1);
                                               break;
                                           }
                            }
                        }
                        while (err < 0x14 && Last_Block > 0);//如果發生錯誤超過20次 或 遞減器等於 0 就會離開這個迴圈。
                        // After a one-second pause the "2" command is written. After InputDelay
                        // milliseconds the toggle handler is run again with a fresh EventArgs.
                        Thread.Sleep(1000);
                        if (Language == "中文") textBox11.Text = "更新完成!";
                        else if (Language == "English") textBox11.Text = "Update completed.";
                        else if (Language == "Español") textBox11.Text = "Actualización completada.";
                        else if (Language == "Português") textBox11.Text = "Atualização concluída.";
                        else if (Language == "Français") textBox11.Text = "Mise à jour réussie.";
                        comport.Write("2");
                        Thread.Sleep(InputDelay);  //延遲 InputDelay 毫秒數
                        EventArgs ea = new EventArgs();
                        toggleSwitch1_CheckedChanged(toggleSwitch1, ea);
                    }
                    catch (Exception t)
                    {
                        if (Language == "中文") textBox11.Text = "更新失敗。" + t.Message;
                        else if (Language == "English") textBox11.Text = "Update failed." + t.Message;
                        else if (Language == "Español") textBox11.Text = "Fallo en la actualización." + t.Message;
                        else if (Language == "Português") textBox11.Text = "Falha na atualização." + t.Message;
                        else if (Language == "Français") textBox11.Text = "Échec de la mise à jour." + t.Message;
                    }
                    // The button is disabled once a transfer was attempted, whether it completed
                    // or threw. The load-failure branch below leaves the button enabled.
                    button_WOC7.Enabled = false;
                }
                else
                {
                    // This branch runs when the download failed, when the reply lacked "HCD-Lite"
                    // or "begin", or when the handshake threw.
                    if (Language == "中文") textBox11.Text = "載入失敗";
                    else if (Language == "English") textBox11.Text = "Load failed.";
                    else if (Language == "Español") textBox11.Text = "Carga fallida.";
                    else if (Language == "Português") textBox11.Text = "Falha no carregamento.";
                    else if (Language == "Français") textBox11.Text = "Échec du chargement.";

                }
            }
            else
            {
                // HCD900Page.TriggerButton1Click is called and pauseEvent_Receive is reset before
                // any port traffic. Everything below sits in one try, so any exception outside the
                // FTP search ends the update with a failure message.
                HCD900Page.TriggerButton1Click();
                pauseEvent_Receive.Reset();
                try
                {
                    // buffer stays null until a hex file has been parsed, and it is used only when
                    // OpenFile is true.
                    byte[] buffer = null;
                    //先搜尋更新資料
                    for (int hex_version = 0; hex_version < 2; hex_version++)
                    {
                        hex_info = "http://firmware.example/updata/Release/";
                        // Two names are tried in order. The first is a direct file from the
                        // current customer version to the master version; the second is a step of
                        // 0.01 up from the current version. With customer 1.05 and master 1.08
                        // this gives "TO 1.08 FROM U1.05.hex", then "TO 1.06 FROM U1.05.hex".
                        // Invariant culture keeps the decimal point a dot in every locale, and F2
                        // rounds the sum to two places.
                        if (hex_version == 0) hex_file = "TO " + HCD900_Master_FW_ver.ToString("F2", CultureInfo.InvariantCulture) + " FROM U" + HCD900_Customer_FW_ver.ToString("F2", CultureInfo.InvariantCulture) + ".hex";
                        else hex_file = "TO " + (HCD900_Customer_FW_ver + 0.01).ToString("F2", CultureInfo.InvariantCulture) + " FROM U" + HCD900_Customer_FW_ver.ToString("F2", CultureInfo.InvariantCulture) + ".hex";
                        FtpWebResponse response = null;
                        Stream responseStream = null;
                        StreamReader streamReader = null;
                        try
                        {
                            //讀取FTP檔案架構資料
                            WebClient web = new WebClient();
                            user = "<FTP_USER>";
                            password = "<FTP_PASSWORD>";
                            ftp_hex_path = "ftp://firmware.example/www/updata/Release/";
                            // The FTP listing only tells whether the file exists; the file itself
                            // is fetched from the HTTP address in hex_info.
                            FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(ftp_hex_path);
                            reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                            reqFTP.Credentials = new NetworkCredential(user, password);
                            response = (FtpWebResponse)reqFTP.GetResponse();
                            responseStream = response.GetResponseStream();
                            streamReader = new StreamReader(responseStream);
                            string line = "";
                            // OpenFile is cleared before the scan, so a listing without the name
                            // leaves it false and the outer loop moves on to the second name.
                            OpenFile = false;
                            while (line != null)
                            {
                                line = streamReader.ReadLine();
                                if (line != null)
                                {
                                    //檢查FTP檔案架構是否搜尋到更新檔案
                                    if (line.Contains(hex_file))
                                    {
                                        //取得hex檔案資料
                                        string[] hexcode = DownloadHexFile(hex_info + hex_file);
                                        //解析hex檔案資料轉換bin
                                        buffer = ParseHexFile(hexcode);
                                        // Contains is a substring test, so any listed name that
                                        // includes hex_file also counts as a match.
                                        OpenFile = true;
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception t)
                        {
                            // An FTP or download error is reported but does not stop the outer
                            // loop. The second name is still tried, and it can produce a second
                            // message.
                            OpenFile = false;
                            if (Language == "中文")
                            {
                                textBox11.Text = "更新失敗。" + t.Message;
                                Tip("更新失敗。" + t.Message, 2);
                            }
                            else if (Language == "English")
                            {
                                textBox11.Text = "Update failed." + t.Message;
                                Tip("Update failed." + t.Message, 2);
                            }
                            else if (Language == "Español")
                            {
                                textBox11.Text = "Fallo en la actualización." + t.Message;
                                Tip("Fallo en la actualización." + t.Message, 2);
                            }
                            else if (Language == "Português")
                            {
                                textBox11.Text = "Falha na atualização." + t.Message;
                                Tip("Falha na atualização." + t.Message, 2);
                            }
                            else if (Language == "Français")
                            {
                                textBox11.Text = "Échec de la mise à jour." + t.Message;
                                Tip("Échec de la mise à jour." + t.Message, 2);
                            }
                        }
                        finally
                        {
                            // The reader, stream and response are closed in the reverse order of
                            // opening, whether the search succeeded or failed.
                            if (streamReader != null)
                                streamReader.Close();
                            if (responseStream != null)
                                responseStream.Close();
                            if (response != null)
                                response.Close();
                        }
                        if (OpenFile) break;    //找到更新檔就不再找下一版
                    }
                    // If neither name was found, nothing is sent, and no message is written here
                    // beyond any error already shown in the loop.
                    if (OpenFile)
                    {
                        byte[] receiveCMD;
                        string HCD900_Str = "";
                        bool getCommand = false;
                        //進Bootloader
                        //先讀取目前版號，以及連接的機器
                        comport.DiscardInBuffer();
                        // The replies to these three commands are read into receiveCMD but never
                        // examined, so the transfer goes ahead whatever the device answered. The
                        // first read waits 500 ms for 14 bytes, and the other two wait InputDelay
                        // for 7.
                        comport.Write(new byte[] { 0x55, 0x55, 0x01, 0x00, 0xFF, 0x04 }, 0, 6);
                        receiveCMD = ReceiveByteDataWithTimeout(500, 14);
                        //讀取Bootloader信息
                        comport.DiscardInBuffer();
                        comport.Write(new byte[] { 0x55, 0x55, 0x09, 0x00, 0xF7, 0x04 }, 0, 6);
                        receiveCMD = ReceiveByteDataWithTimeout(InputDelay, 7);
                        //結束Bootloader
                        comport.DiscardInBuffer();
                        comport.Write(new byte[] { 0x55, 0x55, 0x03, 0x53, 0x00, 0x00, 0x00, 0xAA, 0x04 }, 0, 9);
                        receiveCMD = ReceiveByteDataWithTimeout(InputDelay, 7);

                        List<byte> dataByteList = new List<byte>();
                        byte[] bufferSegment = new byte[259];
                        // Only whole 256-byte pages are sent, so a 1000-byte image gives 3 pages
                        // and its last 232 bytes are not sent. An image under 256 bytes sends
                        // nothing and ends with the failure text.
                        int buffer_loop = buffer.Length / 256;
                        for (int i2 = 0; i2 < buffer_loop; i2++)
                        {
                            dataByteList.Clear();
                            // Each frame body is 259 bytes: 0x00, the low byte of the page index,
                            // the page index divided by 256 (its high byte), then the 256 data
                            // bytes from offset page * 256. bufferSegment is reused across pages,
                            // and all 259 bytes are rewritten each time.
                            datastart = new byte[] { 0x55, 0x55, 0x02, 0xFF };
                            bufferSegment[0] = 0x00;
                            bufferSegment[1] = (byte)i2;
                            bufferSegment[2] = (byte)(i2 / 256);
                            Array.Copy(buffer, (i2) * 256, bufferSegment, 3, 256);
                            // Any body byte equal to 0x04, 0x05 or 0x55 gets a 0x05 in front of
                            // it. This way a bare 0x04 appears only as the frame terminator and
                            // 0x55 0x55 only at the frame start. Example: 12 55 04 becomes 12 05
                            // 55 05 04.
                            foreach (var data in bufferSegment)
                            {
                                if (data == 0x04 || data == 0x05)
                                {
                                    dataByteList.Add(0x05);
                                }
                                else if (data == 0x55)//也要替換UU前置碼
                                {
                                    dataByteList.Add(0x05);
                                }
                                dataByteList.Add(data);
                            }

                            // The header is inserted after escaping, so its two 0x55 bytes stay
                            // bare.
                            dataByteList.InsertRange(0, datastart);
                            byte CheckSum = 0x00;
                            // The checksum skips the two 0x55 start bytes and subtracts each
                            // logical byte from zero. It steps over an escape 0x05 and subtracts
                            // the byte that follows it instead. The result is the negated byte sum
                            // modulo 256: if the unescaped bytes from 0x02 onward add up to 0x103,
                            // the checksum is 0xFD.
                            for (int index = 2; index < dataByteList.Count; index++)
                            {
                                if (index < dataByteList.Count - 1)
                                {
                                    // A 0x05 followed by 0x04, 0x05 or 0x55 is read as an escape,
                                    // so 05 05 05 04 counts as 0x05 and then 0x04.
                                    if (dataByteList[index] == 0x05 && (dataByteList[index + 1] == 0x04 || dataByteList[index + 1] == 0x05 || dataByteList[index + 1] == 0x55))
                                    {
                                        index += 1;
                                        CheckSum = (byte)(CheckSum - dataByteList[index]);
                                        continue;
                                    }
                                }
                                CheckSum = (byte)(CheckSum - dataByteList[index]);
                            }
                            // The checksum is escaped by the same rule as the body, and the 0x04
                            // terminator closes the frame.
                            if (CheckSum == 0x04 || CheckSum == 0x05 || CheckSum == 0x55)
                            {
                                dataByteList.Add(0x05);
                            }
                            dataByteList.Add(CheckSum);
                            dataByteList.Add(0x04);

                            byte[] dataArray = dataByteList.ToArray();

                            comport.DiscardInBuffer();
                            // The discard drops any leftover bytes, so the reply read next belongs
                            // to this frame.
                            comport.Write(dataArray, 0, dataArray.Length);

                            // The device has 1000 ms to reply. Only a reply whose first four bytes
                            // are 55 55 01 02 counts as accepted. A null reply leaves HCD900_Str
                            // empty, which ends the page loop with getCommand false.
                            receiveCMD = ReceiveByteDataWithTimeout(1000, 7);
                            HCD900_Str = "";
                            if (receiveCMD != null) HCD900_Str = BitConverter.ToString(receiveCMD, 0, 4).Replace("-", ""); ;

                            if (HCD900_Str == "55550102")
                            {
                                double percentage = Convert.ToDouble(i2 + 1) / Convert.ToDouble(buffer_loop);
                                string percent = percentage.ToString("p0");
                                // The target version is cut from between "TO " and " FROM" in the
                                // chosen name, so "TO 1.08 FROM U1.05.hex" shows 1.08.
                                string updateFW_ver = hex_file.Substring(3, hex_file.IndexOf(" FROM") - 3);
                                if (Language == "中文") message_textbox = "最新版本為 " + updateFW_ver + Environment.NewLine + "更新中..." + Environment.NewLine + "已完成：" + percent;
                                else if (Language == "English") message_textbox = "Latest Version is " + updateFW_ver + Environment.NewLine + "Updating program..." + Environment.NewLine + "Completed : " + percent;
                                else if (Language == "Español") message_textbox = "La última versión es " + updateFW_ver + Environment.NewLine + "Actualizando..." + Environment.NewLine + "Completo : " + percent;
                                else if (Language == "Português") message_textbox = "A versão mais recente é " + updateFW_ver + Environment.NewLine + "Atualizando..." + Environment.NewLine + "Completo : " + percent;
                                else if (Language == "Français") message_textbox = "La dernière version est " + updateFW_ver + Environment.NewLine + "Mise à jour..." + Environment.NewLine + "Terminé : " + percent;
                                textBox11.Text = message_textbox;
                                getCommand = true;
                            }
                            else
                            {
                                getCommand = false;
                                // The first rejected page stops the transfer; getCommand stays
                                // false and the failure text is shown.
                                break;
                            }
                        }
                        Thread.Sleep(500);
                        if (getCommand)
                        {

                            if (Language == "中文") textBox11.Text = "更新完成!";
                            else if (Language == "English") textBox11.Text = "Update completed.";
                            else if (Language == "Español") textBox11.Text = "Actualización completada.";
                            else if (Language == "Português") textBox11.Text = "Atualização concluída.";
                            else if (Language == "Français") textBox11.Text = "Mise à jour réussie.";
                            //刪除資料庫檔案
                            this_database_file = Application.StartupPath + "\\lib\\RemoteDatabase_" + HCD900_Customer_ver.Substring(0, 4) + ".xls";
                            // The database file name uses the first four characters of
                            // HCD900_Customer_ver. If that string is shorter, Substring throws,
                            // and the outer catch reports a failure even though every page was
                            // already accepted.
                            if (File.Exists(this_database_file)) File.Delete(this_database_file);
                            comport.DiscardInBuffer();
                            //重新讀版號 來確認是否更新
                            HCD900CMD = null;
                            comport.DiscardInBuffer();
                            // The reply to the first of these two commands is read with a 5000 ms
                            // wait and then dropped. Only a reply to the second that starts 55 55
                            // 01 00 re-runs the toggle handler; any other reply shows the failure
                            // text.
                            comport.Write(new byte[] { 0x55, 0x55, 0x01, 0x00, 0xFF, 0x04 }, 0, 6);
                            HCD900CMD = ReceiveByteDataWithTimeout(5000, 21);
                            HCD900CMD = null;
                            comport.DiscardInBuffer();
                            comport.Write(new byte[] { 0x55, 0x55, 0x00, 0x00, 0x00, 0x04 }, 0, 6);
                            HCD900CMD = ReceiveByteDataWithTimeout(5000, 17);
                            HCD900_Str = "";
                            if(HCD900CMD != null) HCD900_Str = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");
                            if (HCD900_Str == "55550100")
                            {
                                EventArgs ea = new EventArgs();
                                toggleSwitch1_CheckedChanged(toggleSwitch1, ea);
                            }
                            else
                            {
                                if (Language == "中文") textBox11.Text = "更新失敗";
                                else if (Language == "English") textBox11.Text = "Update failed";
                                else if (Language == "Español") textBox11.Text = "Fallo en la actualización";
                                else if (Language == "Português") textBox11.Text = "Falha na atualização.";
                                else if (Language == "Français") textBox11.Text = "Échec de la mise à jour.";
                            }
                        }
                        else
                        {
                            if (Language == "中文") textBox11.Text = "更新失敗";
                            else if (Language == "English") textBox11.Text = "Update failed";
                            else if (Language == "Español") textBox11.Text = "Fallo en la actualización";
                            else if (Language == "Português") textBox11.Text = "Falha na atualização.";
                            else if (Language == "Français") textBox11.Text = "Échec de la mise à jour.";
                        }
                    }
                }
                catch (Exception t)
                {
                    // This catch handles serial errors during the frame transfer and the final
                    // check, as well as any other exception outside the FTP search, with the same
                    // per-language message and tip.
                    if (Language == "中文")
                    {
                        textBox11.Text = "更新失敗。" + t.Message;
                        Tip("更新失敗。" + t.Message, 2);
                    }
                    else if (Language == "English")
                    {
                        textBox11.Text = "Update failed." + t.Message;
                        Tip("Update failed." + t.Message, 2);
                    }
                    else if (Language == "Español")
                    {
                        textBox11.Text = "Fallo en la actualización." + t.Message;
                        Tip("Fallo en la actualización." + t.Message, 2);
                    }
                    else if (Language == "Português")
                    {
                        textBox11.Text = "Falha na atualização." + t.Message;
                        Tip("Falha na atualização." + t.Message, 2);
                    }
                    else if (Language == "Français")
                    {
                        textBox11.Text = "Échec de la mise à jour." + t.Message;
                        Tip("Échec de la mise à jour." + t.Message, 2);
                    }
                }
            }

        }
    }
}
