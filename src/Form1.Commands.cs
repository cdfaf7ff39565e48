/*
 * Turns a line typed into textBox1 into a device command when Enter is pressed. It talks to the
 * connected unit through the shared comport and reports results in textBox11, in whichever of five
 * languages Language names. The commands remove or install images, flash test images, recover
 * units that answer only their loader, and load EEPROM bytes from a text file. Two wire formats
 * appear: framed 0x55 0x55 commands with byte stuffing for units where Lite_900 is false, and
 * XMODEM-CRC 128-byte blocks, opened by writing "1", for the other kind. Many form fields are read
 * and written here (Customer_FW, HCD900_Customer_ver, OpenFile, Xmodem_Flag, response,
 * message_textbox and others), so a branch's result can depend on what earlier commands or the
 * connection code left in them.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Only Enter (Keys.Return) is acted on; other keys reach the text box unchanged. The text
        /// is matched in a fixed order, and some tests use Contains, so the order is part of the
        /// behaviour. The exact "uninstall" test must stay ahead of Contains("install"), which in
        /// turn runs before Contains("test"), so "installtest" is handled as an install. Everything
        /// runs inside the key handler on the UI thread, so each Sleep and each blocking serial
        /// read holds the form until the command returns.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (textBox1.Text == "help")
                {

                }
                else if (textBox1.Text == "uninstall")
                {
                    // The receive pause event is reset before any port traffic for this command,
                    // so the exchange below is the only traffic this handler has on the port while
                    // it runs.
                    pauseEvent_Receive.Reset();
                    // toggleSwitch1.Checked is treated as the connection flag: when it is off, no
                    // byte is written and only the no-connection text and Tip are shown.
                    if (toggleSwitch1.Checked == true)
                    {
                        // Removal is attempted only when Lite_900 is false; the other kind of unit
                        // gets a refusal text and the port is not touched at all.
                        if (Lite_900 == false)
                        {
                            // Stale input is discarded before every write in this method, so the
                            // receive that follows sees only the reply to the frame just sent and
                            // not bytes left over from earlier traffic.
                            comport.DiscardInBuffer();
                            SendDataBuffer = new byte[] { 0x55, 0x55, 0x01, 0x00, 0xFF, 0x04 };
                            comport.Write(SendDataBuffer, 0, 6);

                            // The first reply gets a generous 6000 ms limit and a 14-byte length.
                            // A null result counts as no reply: string1 then stays empty, and the
                            // comparison below fails into the uninstall-failed text.
                            ReceiveDataBuffer = ReceiveByteDataWithTimeout(6000, 14);
                            string string1 = "";

                            // BitConverter renders the first four reply bytes with dashes, e.g.
                            // 0x55 0x55 0x01 0x00 as "55-55-01-00". Removing the dashes gives
                            // "55550100", which is the only accepted value.
                            if (ReceiveDataBuffer != null)
                                string1 = BitConverter.ToString(ReceiveDataBuffer, 0, 4).Replace("-", "");

                            // Only after this first reply matches are the two follow-up frames
                            // sent, each after discarding input and each waiting InputDelay for 7
                            // bytes. Their replies are stored in ReceiveDataBuffer but not
                            // compared, so reaching the end of this block is what leads to the
                            // completion text.
                            if (string1 == @"55550100")
                            {
                                comport.DiscardInBuffer();
                                // This byte sequence is the one the install and recover paths
                                // label set address, and the next frame is the one they label
                                // erase; here both are sent unlabelled.
                                SendDataBuffer = new byte[] { 0x55, 0x55, 0x09, 0x00, 0xF7, 0x04 };
                                comport.Write(SendDataBuffer, 0, 6);

                                ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 7);

                                comport.DiscardInBuffer();
                                SendDataBuffer = new byte[] { 0x55, 0x55, 0x03, 0x53, 0x00, 0x00, 0x00, 0xAA, 0x04 };
                                comport.Write(SendDataBuffer, 0, 9);

                                ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 7);

                                // Each message is chosen by an exact match of Language against
                                // five values. Any other value leaves textBox11 as it was, and the
                                // same pattern repeats for every message in this method.
                                if (Language == "中文")
                                    textBox11.Text = "已解除安裝";
                                else if (Language == "English")
                                    textBox11.Text = "Uninstallation completed.";
                                else if (Language == "Español")
                                    textBox11.Text = "Desinstalación completada.";
                                else if (Language == "Português")
                                    textBox11.Text = "Desinstalação concluída.";
                                else if (Language == "Français")
                                    textBox11.Text = "Désinstallation terminée.";

                                // A 100 ms pause separates the last reply from OpenToggleSwitch,
                                // which gets false after a removal; the recover900 path passes
                                // true after a verified flash.
                                Thread.Sleep(100);
                                OpenToggleSwitch(false);
                            }
                            else
                            {
                                // This text covers both cases: no reply at all, and a reply whose
                                // first four bytes are not 55 55 01 00.
                                if (Language == "中文")
                                    textBox11.Text = "解除安裝失敗";
                                else if (Language == "English")
                                    textBox11.Text = "Uninstall failed.";
                                else if (Language == "Español")
                                    textBox11.Text = "La desinstalación falló";
                                else if (Language == "Português")
                                    textBox11.Text = "Falha na desinstalação.";
                                else if (Language == "Français")
                                    textBox11.Text = "La désinstallation a échoué.";
                            }
                        }
                        else
                        {
                            if (Language == "中文")
                                textBox11.Text = "HCD-Lite無法解除安裝";
                            else if (Language == "English")
                                textBox11.Text = "HCD-Lite cannot be uninstalled";
                            else if (Language == "Español")
                                textBox11.Text = "HCD-Lite no se puede desinstalar.";
                            else if (Language == "Português")
                                textBox11.Text = "O HCD-Lite não pode ser desinstalado.";
                            else if (Language == "Français")
                                textBox11.Text = "HCD-Lite ne peut pas être désinstallé.";
                        }
                    }
                    
                    else
                    {
                        // Each language branch writes the same text to textBox11 and to Tip with
                        // level 1. File problems elsewhere in this method use level 2.
                        if (Language == "中文")
                        {
                            textBox11.Text = "尚未連線。";
                            Tip("尚未連線。", 1);
                        }
                        else if (Language == "English")
                        {
                            textBox11.Text = "No connection.";
                            Tip("No connection.", 1);
                        }
                        else if (Language == "Español")
                        {
                            textBox11.Text = "Sin conexión.";
                            Tip("Sin conexión.", 1);
                        }
                        else if (Language == "Português")
                        {
                            textBox11.Text = "Sem conexão.";
                            Tip("Sem conexão.", 1);
                        }
                        else if (Language == "Français")
                        {
                            textBox11.Text = "Aucune connexion.";
                            Tip("Aucune connexion.", 1);
                        }
                    }
                }
                else if(textBox1.Text.Contains("install"))
                {
                    // HCD900Page.TriggerButton1Click runs before the connection check, so it fires
                    // even when the switch is off. The non-Lite branch below calls it a second
                    // time.
                    HCD900Page.TriggerButton1Click();

                    // Receiving is paused for the whole install. The non-Lite branch calls Set on
                    // the event once its outcome is known.
                    pauseEvent_Receive.Reset();
                    if (toggleSwitch1.Checked == true)
                    {
                        // The installing text is written before the unit kind is tested, so both
                        // transfer schemes show it until a progress or result message replaces it.
                        if(Language == "中文")
                            textBox11.Text = "安裝程序進行中...";
                        else if (Language == "English")
                            textBox11.Text = "Installing...";
                        else if (Language == "Español")
                            textBox11.Text = "Instalando...";
                        else if (Language == "Português")
                            textBox11.Text = "Instalando...";
                        else if (Language == "Français")
                            textBox11.Text = "Installation...";

                        // Lite_900 selects the transfer scheme. When true, XMODEM-CRC blocks
                        // follow a text handshake. When false, the framed 256-byte page protocol
                        // further down is used.
                        if (Lite_900 == true)
                        {
                            // HCDLitePage.TriggerButton1Click is invoked before any byte is
                            // written on this path.
                            HCDLitePage.TriggerButton1Click();

                            // Exceptions that the inner handlers do not catch end in the outer
                            // catch as the install-failed text. These include the probe write, the
                            // file read and the "2" or ping writes when no file was chosen.
                            try
                            {
                                // Customer_FW, the 4-byte array that the version query below
                                // refills, is written back as a probe. After 50 ms, ReadExisting
                                // returns whatever text has arrived, and only a reply that
                                // contains the expected identification text continues.
                                comport.DiscardInBuffer();
                                comport.Write(Customer_FW, 0, 4);
                                Thread.Sleep(50);
                                response = comport.ReadExisting();

                                if(response.Contains("HCD-Lite"))
                                {
                                    // Open FileDialog
                                    OpenFileDialog DialogFile = new OpenFileDialog();
                                    // The dialog offers every file; the extension test after
                                    // ShowDialog is what limits input to .gbl and .rhl.
                                    DialogFile.RestoreDirectory = false;
                                    DialogFile.Multiselect = false;

                                    if (Language == "中文")
                                    {
                                        DialogFile.Title = "請選擇檔案";
                                        DialogFile.Filter = "燒錄檔案(*.*)|*.*";
                                    }
                                    else
                                    {
                                        DialogFile.Title = "Select File";
                                        DialogFile.Filter = "Supported Files(*.*)|*.*";
                                    }

                                    try
                                    {
                                        // Show file
                                        if (DialogFile.ShowDialog() == DialogResult.OK)
                                        {
                                            // Path.GetExtension keeps the dot and the original
                                            // case, so "image.GBL" yields ".GBL" and fails the
                                            // exact comparisons below. The result goes into the
                                            // shared extension field, which is read again when the
                                            // transfer chooses whether to transform the data.
                                            extension = System.IO.Path.GetExtension(DialogFile.FileName);

                                            if ((extension == ".gbl") || (extension == ".rhl"))
                                                OpenFile = true;
                                            else
                                            {
                                                OpenFile = false;
                                                if (Language == "中文")
                                                    Tip("檔案格式錯誤。", 2);
                                                else if (Language == "English")
                                                    Tip("File Format Error.", 2);
                                                else if (Language == "Español")
                                                    Tip("Error de formato de archivo.", 2);
                                                else if (Language == "Português")
                                                    Tip("Erro no formato do ficheiro.", 2);
                                                else if (Language == "Français")
                                                    Tip("Erreur de format de fichier.", 2);
                                            }
                                        }
                                        else
                                            OpenFile = false;
                                    }
                                    catch (Exception)
                                    {
                                        // A dialog or path exception only raises a Tip here.
                                        // OpenFile is not assigned in this handler.
                                        if (Language == "中文")
                                            Tip("檔案資料錯誤。", 2);
                                        else if (Language == "English")
                                            Tip("File error.", 2);
                                        else if (Language == "Español")
                                            Tip("Error de formato de archivo.", 2);
                                        else if (Language == "Português")
                                            Tip("Erro no formato do ficheiro.", 2);
                                        else if (Language == "Français")
                                            Tip("Erreur de format de fichier.", 2);
                                    }

                                    // With a file chosen, "1" is written, and ReadTo("\0C") then
                                    // blocks until a NUL followed by 'C' arrives. 'C' is the
                                    // character an XMODEM-CRC receiver sends to ask for
                                    // CRC-checked blocks. ReadTo returns the text before that
                                    // marker, which is shown, and the transfer is armed only when
                                    // that text contains "begin".
                                    if (OpenFile)
                                    {
                                        try
                                        {
                                            comport.DiscardInBuffer();
                                            comport.Write("1");
                                            string RecvStr;
                                            RecvStr = comport.ReadTo("\0C");
                                            textBox11.Text = RecvStr;

                                            if (RecvStr.Contains("begin"))
                                                Xmodem_Flag = true;
                                            else
                                                Xmodem_Flag = false;
                                        }
                                        catch (Exception)
                                        {
                                            textBox11.Text = "Error";
                                        }
                                    }
                                    else
                                    {
                                        // Without a chosen file there is no transfer. The code
                                        // writes "2", waits two seconds and sends a fixed 4-byte
                                        // ping. If the reply contains "OK", the switch is set on
                                        // and four bytes are read back into Customer_FW.
                                        // Xmodem_Flag is false on this path, so the method still
                                        // ends with the load-failed text below.
                                        Xmodem_Flag = false;
                                        comport.Write("2");
                                        Thread.Sleep(2000);
                                        comport.DiscardInBuffer();
                                        byte[] sendPingCommand = { 0x16, 0x03, 0x77, 0x56 };
                                        comport.Write(sendPingCommand, 0, 4);

                                        Thread.Sleep(50);
                                        response = comport.ReadExisting();

                                        if (response.Contains("OK"))
                                        {
                                            toggleSwitch1.Checked = true;
                                            comport.Write(new byte[] { 0x64, 0x00, 0x00,0x00 }, 0, 4);

                                            Thread.Sleep(50);
                                            comport.Read(Customer_FW, 0, 4);

                                            // Bytes 1 to 3 are weighted as hundreds, tens and
                                            // units, so {x, 1, 2, 3} gives 123. A byte above 9
                                            // carries into the next place: {x, 0, 12, 0} gives
                                            // 120.
                                            Lite_Customer_FW_ver = (Customer_FW[1] * 100) + (Customer_FW[2] * 10) + Customer_FW[3];
                                        }
                                    }

                                    // Xmodem_Flag gates the block transfer; it is set true by the
                                    // "begin" check above and false on the no-file path.
                                    if (Xmodem_Flag)
                                    {
                                        // Open File
                                        byte[] DataBuffer = File.ReadAllBytes(DialogFile.FileName);

                                        // .rhl data is transformed before sending. The output
                                        // holds the input in reverse order, and each byte is XORed
                                        // with 0x21, reduced by 9 and XORed with 0x15. For a last
                                        // input byte 0x40: 0x40^0x21 = 0x61, minus 9 = 0x58, then
                                        // ^0x15 = 0x4D, stored at output index 0.
                                        if (extension == ".rhl")
                                        {
                                            byte[] FileDataBuffer = DataBuffer;
                                            byte[] NewDataBuffer = new byte[DataBuffer.Length];

                                            // i walks the output forward while j counts from 1, so
                                            // output index i always reads input position
                                            // Length-1-i. The byte casts make the subtraction
                                            // wrap: an input 0x21 becomes 0x00, then 0xF7, then
                                            // 0xE2.
                                            for (long i = 0, j = 1; i < FileDataBuffer.Length; i++, j++)
                                            {
                                                NewDataBuffer[i] = FileDataBuffer[FileDataBuffer.Length - j];
                                                NewDataBuffer[i] = (byte)(NewDataBuffer[i] ^ 0x21);
                                                NewDataBuffer[i] = (byte)(NewDataBuffer[i] - 0x09);
                                                NewDataBuffer[i] = (byte)(NewDataBuffer[i] ^ 0x15);
                                            }

                                            DataBuffer = NewDataBuffer;
                                        }



                                        // Get Data Length
                                        int DataRemain = (0x80 - DataBuffer.Length % 0x80) % 0x80;
                                        // The padding computed above is the distance to the next
                                        // multiple of 128, and the outer % 0x80 turns a full 128
                                        // into 0. A 300-byte image leaves 44 bytes in its last
                                        // block, so 84 bytes of padding make 384, which is three
                                        // blocks; a 256-byte image needs none. Padding bytes are
                                        // 0x1A, the usual XMODEM fill value.
                                        byte[] EmptyBuffer = new byte[DataRemain];

                                        if (DataRemain != 0)
                                        {
                                            for (int k = 0; k < DataRemain; k++) EmptyBuffer[k] = 0x1A;
                                        }

                                        // FileDataBuffer1 is the padded image that both the block
                                        // writes and the CRC loop index into, so its length is
                                        // always a whole number of 128-byte blocks.
                                        byte[] FileDataBuffer1 = new byte[DataBuffer.Length + EmptyBuffer.Length];
                                        DataBuffer.CopyTo(FileDataBuffer1, 0);
                                        EmptyBuffer.CopyTo(FileDataBuffer1, DataBuffer.Length);

                                        // BlockNumber counts the blocks still to send and is
                                        // decremented just before each one goes out, while
                                        // TotalCount keeps the starting count for the percentage.
                                        // An empty file gives zero blocks, so the while loop is
                                        // skipped and the completion steps run at once.
                                        int BlockNumber = FileDataBuffer1.Length / 0x80;
                                        int RetryCount = 0;
                                        // CurrentBlock counts acknowledged blocks and BlockCount
                                        // is the 1-based block index into FileDataBuffer1. Both
                                        // keep rising past 255, while the on-wire block number j
                                        // wraps.
                                        int CurrentBlock = 0;
                                        int BlockCount = 1;
                                        int TotalCount = BlockNumber;
                                        byte[] PacketEOT = { 0x04 };          // End of transmission
                                        byte[] PacketETB = { 0x17 };

                                        try
                                        {
                                            // FileName is the chosen file's name without its
                                            // folder or extension, and it is used only in the
                                            // progress text.
                                            string FileName = Path.GetFileNameWithoutExtension(DialogFile.FileName);

                                            // The while only guards entry. The inner for loop
                                            // sends every block and leaves through its break once
                                            // BlockNumber reaches zero, and the check after it
                                            // then ends the while as well.
                                            while ((RetryCount < 20) && (BlockNumber > 0))
                                            {
                                                // j is a byte, so j <= 0xFF always holds and j++
                                                // wraps from 255 to 0. Block numbers therefore run 1
                                                // to 255, then 0, 1 and so on, as XMODEM expects,
                                                // while BlockCount keeps counting so the data offset
                                                // stays right.
                                                for (Byte j = 0x01; j <= 0xFF; j++, BlockCount++)
                                                {
                                                    BlockNumber--;
                                                    // Input is discarded before each block, so the ACK
                                                    // search below cannot be satisfied by a byte left
                                                    // over from the previous block.
                                                    comport.DiscardInBuffer();

                                                    // For j = 1 the header is 01 01 FE, and after the
                                                    // wrap j = 0 gives 01 00 FF, so the block number and
                                                    // its complement always add up to 0xFF.
                                                    byte[] PacketHead = { 0x01, Convert.ToByte(j), Convert.ToByte(0xFF - j) }; //SOH(0x01), Block Number, Inverted Block Number
                                                    comport.Write(PacketHead, 0, 3);

                                                    // Block k starts at offset (k-1)*128, so BlockCount
                                                    // 3 sends bytes 256 to 383 of the padded image.
                                                    comport.Write(FileDataBuffer1, (BlockCount - 1) * 0x80, 0x80);

                                                    //循環冗餘校驗(CRC) (16bits)
                                                    ushort CheckSum = 0x0000;
                                                    // This is the bitwise CRC-16 used by XMODEM-CRC. It
                                                    // starts at 0, XORs each data byte into the high
                                                    // byte, then shifts eight times, XORing with
                                                    // polynomial 0x1021 whenever the bit shifted out was
                                                    // set. Only the 128 data bytes are covered, not the
                                                    // three-byte header.
                                                    for (int i = 0; i < 0x80; i++)
                                                    {
                                                        // For a single byte 0x01, CheckSum becomes 0x0100,
                                                        // seven plain shifts reach 0x8000, and the eighth
                                                        // shift drops the top bit through the ushort cast
                                                        // and XORs in 0x1021, giving 0x1021.
                                                        CheckSum = (ushort)(CheckSum ^ (FileDataBuffer1[i + (BlockCount - 1) * 0x80] << 8));
                                                        for (int j2 = 0; j2 < 8; j2++)
                                                        {
                                                            if ((CheckSum & 0x8000) != 0)
                                                                CheckSum = (ushort)((CheckSum << 1) ^ 0x1021);
                                                            else
                                                                CheckSum = (ushort)(CheckSum << 1);
                                                        }
                                                    }

                                                    // The CRC goes out high byte first, the order
                                                    // XMODEM-CRC uses.
                                                    byte[] Xmodem_CRC = { (byte)(CheckSum >> 8), (byte)(CheckSum & 0xFF) };

                                                    comport.Write(Xmodem_CRC, 0, 2);

                                                    // ReadTo blocks until an ACK byte arrives, consuming
                                                    // and discarding any other bytes before it. A read
                                                    // timeout throws, and the catch shows the
                                                    // load-failed text.
                                                    response = comport.ReadTo("\x06"); // ACK
                                                    CurrentBlock++;
                                                    // Progress is acknowledged blocks over the total,
                                                    // formatted with "p0" in the current culture: 3 of 4
                                                    // blocks gives 0.75, shown as 75% under an English
                                                    // culture.
                                                    float percentage = Convert.ToSingle(CurrentBlock) / Convert.ToSingle(TotalCount);
                                                    string str_percentage = percentage.ToString("p0");

                                                    // message_textbox is a shared field. It is rebuilt
                                                    // for each block from the file name and the
                                                    // percentage, then copied into textBox11.
                                                    if (Language == "中文")
                                                        message_textbox = "安裝" + FileName + System.Environment.NewLine + "已完成：" + str_percentage;
                                                    else if (Language == "English")
                                                        message_textbox = "Install " + FileName + System.Environment.NewLine + "Completed : " + str_percentage;
                                                    else if (Language == "Español")
                                                        message_textbox = "Instalar el " + FileName + System.Environment.NewLine + "Completa : " + str_percentage;
                                                    else if (Language == "Português")
                                                        message_textbox = "Instalar " + FileName + System.Environment.NewLine + "Completo : " + str_percentage;
                                                    else if (Language == "Français")
                                                        message_textbox = "Installer " + FileName + System.Environment.NewLine + "Terminé : " + str_percentage;

                                                    textBox11.Text = message_textbox;

                                                    // After the last block is acknowledged, EOT is sent,
                                                    // then after 50 ms an ETB byte (0x17), and the for
                                                    // loop ends. No reply to either byte is read.
                                                    if (BlockNumber == 0)
                                                    {
                                                        comport.Write(PacketEOT, 0, 1);   // EOT (0x04)
                                                        Thread.Sleep(50);
                                                        comport.Write(PacketETB, 0, 1);   // ETB (0x17)
                                                        break; // 中斷 for 迴圈
                                                    }
                                                }

                                                if (RetryCount >= 20 || BlockNumber <= 0)
                                                    break; // 如果 retryCount 達到 20 或 BlockNumber 小於等於 0，結束迴圈

                                            }

                                            // A one-second pause follows the end-of-transmission
                                            // bytes before the success text is shown.
                                            Thread.Sleep(1000);
                                            if (Language == "中文")
                                                message_textbox = "安裝成功";
                                            else if (Language == "English")
                                                message_textbox = "Install succeeded.";
                                            else if (Language == "Español")
                                                message_textbox = "Instalación exitosa.";
                                            else if (Language == "Português")
                                                message_textbox = "Instalação bem-sucedida.";
                                            else if (Language == "Français")
                                                message_textbox = "IInstallation réussie.";
                                            textBox11.Text = message_textbox;

                                            // This is the same "2" that the recoverlite branch
                                            // labels RBL Mode. After InputDelay, the switch's
                                            // change handler is called directly with the switch's
                                            // current Checked value, so its connection logic runs
                                            // again without the value being toggled.
                                            comport.Write("2");
                                            Thread.Sleep(InputDelay);

                                            EventArgs eArgs = new EventArgs();
                                            toggleSwitch1_CheckedChanged(toggleSwitch1, eArgs);
                                        }
                                        catch (Exception)
                                        {
                                            // Any exception during the block loop or the closing
                                            // steps ends here. The blocks already written are not
                                            // undone.
                                            if (Language == "中文")
                                                textBox11.Text = "載入失敗";
                                            else if (Language == "English")
                                                textBox11.Text = "Load failed.";
                                            else if (Language == "Español")
                                                textBox11.Text = "Error en la carga.";
                                            else if (Language == "Português")
                                                textBox11.Text = "Falha no carregamento.";
                                            else if (Language == "Français")
                                                textBox11.Text = "Le chargement a échoué.";
                                        }
                                    }
                                    else
                                    {
                                        // Reached whenever Xmodem_Flag is false: no file was
                                        // chosen, the extension was rejected, the handshake threw,
                                        // or "begin" never appeared.
                                        if (Language == "中文")
                                            textBox11.Text = "載入失敗";
                                        else if (Language == "English")
                                            textBox11.Text = "Load failed.";
                                        else if (Language == "Español")
                                            textBox11.Text = "Error en la carga.";
                                        else if (Language == "Português")
                                            textBox11.Text = "Falha no carregamento.";
                                        else if (Language == "Français")
                                            textBox11.Text = "Le chargement a échoué.";
                                    }

                                }
                                else
                                {
                                    // The probe reply lacked the identification text, so nothing
                                    // beyond the probe was written.
                                    if (Language == "中文")
                                        textBox11.Text = "安裝失敗";
                                    else if (Language == "English")
                                        textBox11.Text = "Install Failed";
                                    else if (Language == "Español")
                                        textBox11.Text = "La instalación falló.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Falha na instalação.";
                                    else if (Language == "Français")
                                        textBox11.Text = "L'installation a échoué.";
                                }
                            }
                            catch (Exception)
                            {
                                if (Language == "中文")
                                    textBox11.Text = "安裝失敗";
                                else if (Language == "English")
                                    textBox11.Text = "Install Failed";
                                else if (Language == "Español")
                                    textBox11.Text = "La instalación falló.";
                                else if (Language == "Português")
                                    textBox11.Text = "Falha na instalação.";
                                else if (Language == "Français")
                                    textBox11.Text = "L'installation a échoué.";
                            }
                        }
                        else
                        {
                            // Second call to HCD900Page.TriggerButton1Click for this command; the
                            // first ran before the connection check.
                            HCD900Page.TriggerButton1Click();

                            // installok records whether the most recent page was acknowledged. It
                            // stays false when there are no pages, so an image shorter than 256
                            // bytes ends in the install-failed text.
                            Boolean installok = false;
                            comport.DiscardInBuffer();
                            // The frame labelled boot must be answered within InputDelay by a
                            // reply starting 55 55 01 00. Otherwise no file is chosen or
                            // downloaded and the install-failed text is shown.
                            SendDataBuffer = new byte[] { 0x55, 0x55, 0x00, 0x00, 0x04 }; //boot
                            comport.Write(SendDataBuffer, 0, 5);
                            ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 17);

                            string readbuffer = "";

                            if (ReceiveDataBuffer != null)
                                readbuffer = BitConverter.ToString(ReceiveDataBuffer, 0, 4).Replace("-", "");

                            if (readbuffer == "55550100")
                            {
                                // Open FileDialog
                                OpenFileDialog DialogFile = new OpenFileDialog();
                                DialogFile.RestoreDirectory = false;
                                DialogFile.Multiselect = false;

                                // DataBuffer stays null unless one of the two sources below parses
                                // an image. OpenFile records whether that happened and gates the
                                // flash.
                                byte[] DataBuffer = null;
                                // HexBuffer ends up holding the 7-character version string shown
                                // in the progress messages.
                                String HexBuffer = "";

                                //判斷是否為特殊指定下載檔
                                if (textBox1.Text.Length == 14)
                                {
                                    // A 14-character command is read as "install" followed by a
                                    // 7-character version to fetch remotely, e.g. "install1234.56"
                                    // gives HexBuffer "1234.56". Exactly "install" opens a file
                                    // dialog instead, and any other length leaves OpenFile false.
                                    HexBuffer = textBox1.Text.Substring(7, 7);
                                    double.TryParse(HexBuffer, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double hexversion);  //不是數字就是0,不會有此安裝檔

                                    hex_info = "http://updates.example/updata/Install/";
                                    // The wanted file name pairs the requested version with the
                                    // one 0.01 below it, both printed with two decimals: 1234.56
                                    // gives "TO 1234.56 FROM U1234.55.hex". F2 rounding hides the
                                    // binary error in the subtraction, so 1234.55 is printed even
                                    // when the double is 1234.5499 and so on.
                                    hex_file = "TO " + hexversion.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + " FROM U" + (hexversion - 0.01).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ".hex";

                                    // The response, stream and reader are declared outside the try
                                    // so the finally block can close whichever of them were
                                    // actually created.
                                    FtpWebResponse ftpResponse = null;
                                    Stream ftpStream = null;
                                    StreamReader reader = null;

                                    try
                                    {
                                        System.Net.WebClient Client = new System.Net.WebClient();

                                        user = "<FTP_USER>";
                                        password = "<FTP_PASSWORD>";

                                        ftp_hex_path = "ftp://updates.example/www/updata/Install/";

                                        // The FTP directory listing only confirms that the wanted
                                        // name exists. The image itself is fetched by
                                        // DownloadHexFile from the hex_info base, not from the FTP
                                        // path.
                                        FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(ftp_hex_path);
                                        ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                                        ftpRequest.Credentials = new NetworkCredential(user, password);

                                        ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                                        ftpStream = ftpResponse.GetResponseStream();
                                        reader = new StreamReader(ftpStream);
                                        // fileName starts empty rather than null so the loop is
                                        // entered. ReadLine returns null at the end of the
                                        // listing, which ends the loop with OpenFile still false.
                                        string fileName = "";
                                        OpenFile = false;

                                        while (fileName != null)
                                        {
                                            fileName = reader.ReadLine();
                                            // Contains is used rather than equality, so a listed
                                            // name that merely includes the wanted name also
                                            // matches. The first match is downloaded and parsed,
                                            // and the loop stops there.
                                            if (fileName != null && fileName.Contains(hex_file))
                                            {
                                                string[] HexFileContent = DownloadHexFile(hex_info + hex_file); // 呼叫方法下載檔案
                                                DataBuffer = ParseHexFile(HexFileContent);  //呼叫方法解析檔案
                                                OpenFile = true;
                                                break;
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Any listing, credential, download or parse failure is
                                        // treated as a missing file and leads to the
                                        // no-installation-file text rather than an error message.
                                        OpenFile = false;
                                    }
                                    finally
                                    {
                                        // 關閉所有流和響應
                                        if (reader != null) reader.Close();
                                        if (ftpStream != null) ftpStream.Close();
                                        if (ftpResponse != null) ftpResponse.Close();
                                    }
                                }
                                else if (textBox1.Text.Length == 7)
                                {
                                    // Only the exact "install" command reaches this dialog, and
                                    // only a .hex extension, compared exactly, is accepted.
                                    if (Language == "中文")
                                    {
                                        DialogFile.Title = "請選擇檔案";
                                        DialogFile.Filter = "燒錄檔案(*.*)|*.*";
                                    }
                                    else
                                    {
                                        DialogFile.Title = "Select File";
                                        DialogFile.Filter = "Supported Files(*.*)|*.*";
                                    }

                                    try
                                    {
                                        // Show file
                                        if (DialogFile.ShowDialog() == DialogResult.OK)
                                        {
                                            extension = System.IO.Path.GetExtension(DialogFile.FileName);

                                            if (extension == ".hex")
                                            {
                                                OpenFile = true;
                                                // The file's lines go through the same ParseHexFile
                                                // as downloaded content, so a local file and a
                                                // remote one produce the same kind of image.
                                                string[] FileRawData = File.ReadAllLines(DialogFile.FileName);
                                                DataBuffer = ParseHexFile(FileRawData);
                                                // The version for the progress text is cut from the
                                                // file name at characters 3 to 9, matching the "TO
                                                // 1234.56 ..." naming used for downloads. A name
                                                // shorter than 10 characters throws here, and the
                                                // catch below resets OpenFile to false.
                                                HexBuffer = Path.GetFileName(DialogFile.FileName).Substring(3, 7).ToString();

                                            }
                                            else
                                            {
                                                OpenFile = false;
                                                if (Language == "中文")
                                                    Tip("檔案格式錯誤。", 2);
                                                else if (Language == "English")
                                                    Tip("File Format Error.", 2);
                                                else if (Language == "Español")
                                                    Tip("Error de formato de archivo.", 2);
                                                else if (Language == "Português")
                                                    Tip("Erro no formato do ficheiro.", 2);
                                                else if (Language == "Français")
                                                    Tip("Erreur de format de fichier.", 2);
                                            }
                                        }
                                        else
                                            OpenFile = false;
                                    }
                                    catch (Exception)
                                    {
                                        OpenFile = false;
                                        if (Language == "中文")
                                            Tip("檔案資料錯誤。", 2);
                                        else if (Language == "English")
                                            Tip("File error.", 2);
                                        else if (Language == "Español")
                                            Tip("Error de formato de archivo.", 2);
                                        else if (Language == "Português")
                                            Tip("Erro no formato do ficheiro.", 2);
                                        else if (Language == "Français")
                                            Tip("Erreur de format de fichier.", 2);
                                    }
                                }
                                else
                                    OpenFile = false;

                                // From here the image in DataBuffer is flashed with a fixed frame
                                // sequence: check address, set address, erase, then one stuffed
                                // frame per 256-byte page.
                                if (OpenFile)
                                {
                                    try
                                    {
                                        comport.DiscardInBuffer();
                                        // This frame's reply gets 500 ms and is not compared. The
                                        // replies to set address and erase below are also only
                                        // waited for, each within InputDelay.
                                        SendDataBuffer = new byte[] { 0x55, 0x55, 0x01, 0x00, 0xFF, 0x04 };
                                        comport.Write(SendDataBuffer, 0, 6);
                                        ReceiveDataBuffer = ReceiveByteDataWithTimeout(500, 21);
                                        comport.DiscardInBuffer();
                                        SendDataBuffer = new byte[] { 0x55, 0x55, 0x09, 0x00, 0xF7, 0x04 }; //set address
                                        comport.Write(SendDataBuffer, 0, 6);

                                        ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 7);
                                        comport.DiscardInBuffer();
                                        SendDataBuffer = new byte[] { 0x55, 0x55, 0x03, 0x53, 0x00, 0x00, 0x00, 0xAA, 0x04 }; //erase

                                        comport.Write(SendDataBuffer, 0, 9);

                                        ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 7);
                                        // installHEX is rebuilt for every page, and send_256byte
                                        // is reused with all 259 of its bytes overwritten each
                                        // time.
                                        List<byte> installHEX = new List<byte>();
                                        byte[] send_256byte = new byte[259];

                                        // packet_number counts whole 256-byte pages, e.g. a
                                        // 1024-byte image gives 4 pages.
                                        int packet_number = DataBuffer.Length / 256;

                                        for (int j = 0; j < packet_number; j++)   //每一個封包配置
                                        {
                                            installHEX.Clear();
                                            // datastart is a shared field reassigned for each
                                            // page. It becomes the frame head and is never
                                            // stuffed.
                                            datastart = new byte[] { 0x55, 0x55, 0x02, 0xFF };
                                            send_256byte[0] = 0x00;
                                            // Bytes 1 and 2 carry the page index low byte first:
                                            // page 300 gives 0x2C, then 0x01. Byte 0 is always
                                            // zero.
                                            send_256byte[1] = (byte)(j);
                                            send_256byte[2] = (byte)(j / 256);
                                            Array.Copy(DataBuffer, j * 256, send_256byte, 3, 256);
                                            // Byte stuffing puts a 0x05 before every 0x04, 0x05 or
                                            // 0x55 among the 259 bytes, so those values never
                                            // appear bare inside the body; 12 55 34 becomes 12 05
                                            // 55 34.
                                            foreach (byte b in send_256byte)
                                            {
                                                if (b == 4 || b == 5 || b == 0x55)
                                                {
                                                    installHEX.Add(0x05);
                                                }
                                                installHEX.Add(b);
                                            }
                                            // The head is inserted after stuffing, so its own 0x55
                                            // bytes stay bare and can mark the start of a frame.
                                            installHEX.InsertRange(0, datastart);

                                            // The checksum is the negated byte sum from index 2
                                            // onward, starting at the 0x02 after the two 0x55
                                            // bytes, with each stuffed value counted once. A 0x05
                                            // followed by 0x04, 0x05 or 0x55 is skipped and the
                                            // value after it is counted. With the head adding 0x02
                                            // + 0xFF and a body summing to 0x10, the low byte of
                                            // the total is 0x11, so sum is 0xEF.
                                            byte sum = 0;
                                            for (int i = 2; i < installHEX.Count; i++)
                                            {
                                                if (i < installHEX.Count - 1 && installHEX[i] == 0x05 &&
                                                    (installHEX[i + 1] == 0x04 || installHEX[i + 1] == 0x05 || installHEX[i + 1] == 0x55))
                                                {
                                                    i++;
                                                }
                                                sum -= installHEX[i];
                                            }
                                            // The checksum passes through the same stuffing rule
                                            // as the body, so a checksum of 0x04, 0x05 or 0x55 is
                                            // preceded by 0x05.
                                            if (sum == 4 || sum == 5 || sum == 0x55)
                                                installHEX.Add(0x05); //HTrans
                                            installHEX.Add(sum);

                                            // Add End Byte(0x04,) for tx frame data. 
                                            installHEX.Add(0x04);

                                            // The frame length depends on stuffing. With no
                                            // stuffed bytes it is 4 head bytes, 259 body bytes,
                                            // the checksum and the end byte, 265 in all, and each
                                            // stuffed byte adds one.
                                            byte[] SendData = installHEX.ToArray();
                                            ReceiveDataBuffer = null;
                                            readbuffer = "";
                                            comport.Write(SendData, 0, SendData.Length);         //Byte 1~264
                                            // Each page gets 1000 ms for a 7-byte reply whose
                                            // first four bytes must read 55550102. Anything else,
                                            // including no reply, clears installok and stops
                                            // sending further pages.
                                            ReceiveDataBuffer = ReceiveByteDataWithTimeout(1000, 7);

                                            if (ReceiveDataBuffer != null)
                                                readbuffer = BitConverter.ToString(ReceiveDataBuffer, 0, 4).Replace("-", "");

                                            if (readbuffer == "55550102")
                                            {
                                                // Progress is (j + 1) over packet_number, so the
                                                // last page shows 100%.
                                                float percentage = Convert.ToSingle(j + 1) / Convert.ToSingle(packet_number);
                                                string str_percentage = percentage.ToString("p0");

                                                if (Language == "中文")
                                                    message_textbox = "安裝" + HexBuffer + System.Environment.NewLine + "已完成：" + str_percentage;
                                                else if (Language == "English")
                                                    message_textbox = "Install " + HexBuffer + System.Environment.NewLine + "Completed : " + str_percentage;
                                                else if (Language == "Español")
                                                    message_textbox = "Instalar el " + HexBuffer + System.Environment.NewLine + "Completa : " + str_percentage;
                                                else if (Language == "Português")
                                                    message_textbox = "Instalar " + HexBuffer + System.Environment.NewLine + "Completo : " + str_percentage;
                                                else if (Language == "Français")
                                                    message_textbox = "Installer " + HexBuffer + System.Environment.NewLine + "Terminé : " + str_percentage;

                                                textBox11.Text = message_textbox;

                                                installok = true;
                                            }
                                            else
                                            {
                                                installok = false;
                                                break;
                                            }
                                        }

                                        Thread.Sleep(500);

                                        if (installok)
                                        {
                                            if (Language == "中文")
                                                textBox11.Text = "安裝成功";
                                            else if (Language == "English")
                                                textBox11.Text = "Install succeeded.";
                                            else if (Language == "Español")
                                                textBox11.Text = "Instalación exitosa.";
                                            else if (Language == "Português")
                                                textBox11.Text = "Instalação bem-sucedida.";
                                            else if (Language == "Français")
                                                textBox11.Text = "IInstallation réussie.";

                                            // Load Database for new Firmware.
                                            this_database_file = Application.StartupPath + @"\lib\RemoteDatabase_" + HCD900_Customer_ver.Substring(0, 4) + ".xls";
                                            // The cached database file is named from the first
                                            // four characters of HCD900_Customer_ver, which this
                                            // path does not update, e.g. "1025.03" gives
                                            // RemoteDatabase_1025.xls under lib. The file is
                                            // deleted if it exists, and a version shorter than
                                            // four characters throws into the install-failed
                                            // catch.
                                            if (File.Exists(this_database_file))
                                                File.Delete(this_database_file);

                                            // After flashing, the check-address frame gets 6000 ms
                                            // and the ping+version frame 5000 ms. Only the ping
                                            // reply is compared, and a reply starting 55 55 01 00
                                            // counts as a successful install.
                                            comport.DiscardInBuffer();
                                            ReceiveDataBuffer = null;
                                            comport.DiscardInBuffer();
                                            SendDataBuffer = new byte[] { 0x55, 0x55, 0x01, 0x00, 0xFF, 0x04 }; //check addr
                                            comport.Write(SendDataBuffer, 0, 6);
                                            ReceiveDataBuffer = ReceiveByteDataWithTimeout(6000, 21);
                                            // HCD900CMD is a shared field. It is cleared so that a
                                            // failed receive leaves it null and the comparison
                                            // below fails.
                                            HCD900CMD = null;

                                            comport.DiscardInBuffer();
                                            SendDataBuffer = new byte[] { 0x55, 0x55, 0x00, 0x00, 0x00, 0x04 };//ping+VERSION
                                            comport.Write(SendDataBuffer, 0, 6);

                                            HCD900CMD = ReceiveByteDataWithTimeout(5000, 17);

                                            readbuffer = "";
                                            
                                            if (HCD900CMD != null)
                                                readbuffer = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");

                                            if (readbuffer == "55550100")
                                            {
                                                // The switch's change handler is invoked directly,
                                                // with the switch's current state, to rerun the
                                                // connection handling after a verified install.
                                                EventArgs eArgs = new EventArgs();
                                                toggleSwitch1_CheckedChanged(toggleSwitch1, eArgs);
                                            }
                                            else
                                            {
                                                if (Language == "中文")
                                                    textBox11.Text = "安裝失敗";
                                                else if (Language == "English")
                                                    textBox11.Text = "Install Failed";
                                                else if (Language == "Español")
                                                    textBox11.Text = "La instalación falló.";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Falha na instalação.";
                                                else if (Language == "Français")
                                                    textBox11.Text = "L'installation a échoué.";
                                            }

                                        }
                                        else
                                        {
                                            if (Language == "中文")
                                                textBox11.Text = "安裝失敗";
                                            else if (Language == "English")
                                                textBox11.Text = "Install Failed";
                                            else if (Language == "Español")
                                                textBox11.Text = "La instalación falló.";
                                            else if (Language == "Português")
                                                textBox11.Text = "Falha na instalação.";
                                            else if (Language == "Français")
                                                textBox11.Text = "L'installation a échoué.";
                                        }

                                    }
                                    catch (Exception)
                                    {
                                        // Port errors during the flash or verification end here.
                                        // Pages already written stay written.
                                        if (Language == "中文")
                                            textBox11.Text = "安裝失敗";
                                        else if (Language == "English")
                                            textBox11.Text = "Install Failed";
                                        else if (Language == "Español")
                                            textBox11.Text = "La instalación falló.";
                                        else if (Language == "Português")
                                            textBox11.Text = "Falha na instalação.";
                                        else if (Language == "Français")
                                            textBox11.Text = "L'installation a échoué.";
                                    }
                                }
                                else
                                {
                                    // OpenFile is false when neither the download nor the dialog
                                    // produced an image, or when the command had a length other
                                    // than 7 or 14.
                                    if (Language == "中文")
                                        textBox11.Text = "沒有安裝檔";
                                    else if (Language == "English")
                                        textBox11.Text = "No installation file.";
                                    else if (Language == "Español")
                                        textBox11.Text = "No hay archivo de instalación.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Sem ficheiro de instalação.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Aucun fichier d'installation.";
                                }

                            }
                            else
                            {
                                // The boot frame got no matching reply, so neither the dialog nor
                                // the download ran.
                                if (Language == "中文")
                                    textBox11.Text = "安裝失敗";
                                else if (Language == "English")
                                    textBox11.Text = "Install Failed";
                                else if (Language == "Español")
                                    textBox11.Text = "La instalación falló.";
                                else if (Language == "Português")
                                    textBox11.Text = "Falha na instalação.";
                                else if (Language == "Français")
                                    textBox11.Text = "L'installation a échoué.";
                            }

                            // Receiving resumes here for the non-Lite path once its outcome is
                            // known.
                            pauseEvent_Receive.Set();
                        }
                    }
                    else
                    {
                        if (Language == "中文")
                        {
                            textBox11.Text = "尚未連線。";
                            Tip("尚未連線。", 1);
                        }
                        else if (Language == "English")
                        {
                            textBox11.Text = "No connection.";
                            Tip("No connection.", 1);
                        }
                        else if (Language == "Español")
                        {
                            textBox11.Text = "Sin conexión.";
                            Tip("Sin conexión.", 1);
                        }
                        else if (Language == "Português")
                        {
                            textBox11.Text = "Sem conexão.";
                            Tip("Sem conexão.", 1);
                        }
                        else if (Language == "Français")
                        {
                            textBox11.Text = "Aucune connexion.";
                            Tip("Aucune connexion.", 1);
                        }
                    }
                }
                else if (textBox1.Text == "fenlavia+")
                {
                    // This command only sets the two EEPROM flags and shows no message. What the
                    // flags enable is decided by other code.
                    ShowEEData = true;
                    WriteEEData = true;
                }
                else if(textBox1.Text.Contains("test"))
                {
                    pauseEvent_Receive.Reset();
                    if (toggleSwitch1.Checked == true)
                    {
                        if(Lite_900 == true)
                        {
                            // Pretest starts false and becomes true only when a file name can be
                            // built for the unit kind in Customer_FW[0]. Values other than 97 to
                            // 100 leave it false and show the wrong-command text.
                            Pretest = false;
                            if (Customer_FW[0] == 97)
                            {
                                try
                                {
                                    // Substring(4, 5) takes the five characters after "test", e.g.
                                    // "test1.2.3" gives "1.2.3", which is appended to a prefix
                                    // chosen by Customer_FW[0]. A shorter command throws
                                    // ArgumentOutOfRangeException, and the catch turns that into
                                    // the wrong-command text.
                                    pretest_file = "http://updates.example/HCD-Lite/Pretest/MHZ_" + textBox1.Text.Substring(4, 5) + ".gbl";
                                    Pretest = true;
                                }
                                catch
                                {
                                    Pretest = false;
                                    if (Language == "中文")
                                        textBox11.Text = "無此指令。";
                                    else if (Language == "English")
                                        textBox11.Text = "Wrong Command.";
                                    else if (Language == "Español")
                                        textBox11.Text = "Comando incorrecto.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Comando errado.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Mauvaise commande.";
                                }
                            }
                            else if (Customer_FW[0] == 98)
                            {
                                try
                                {
                                    pretest_file = "http://updates.example/HCD-Lite/Pretest/SYVELIX_" + textBox1.Text.Substring(4, 5) + ".gbl";
                                    Pretest = true;
                                }
                                catch
                                {
                                    Pretest = false;
                                    if (Language == "中文")
                                        textBox11.Text = "無此指令。";
                                    else if (Language == "English")
                                        textBox11.Text = "Wrong Command.";
                                    else if (Language == "Español")
                                        textBox11.Text = "Comando incorrecto.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Comando errado.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Mauvaise commande.";
                                }
                            }
                            else if(Customer_FW[0] == 99)
                            {
                                try
                                {
                                    pretest_file = "http://updates.example/HCD-Lite/Pretest/Taiwan_" + textBox1.Text.Substring(4, 5) + ".gbl";
                                    Pretest = true;
                                }
                                catch
                                {
                                    Pretest = false;
                                    if (Language == "中文")
                                        textBox11.Text = "無此指令。";
                                    else if (Language == "English")
                                        textBox11.Text = "Wrong Command.";
                                    else if (Language == "Español")
                                        textBox11.Text = "Comando incorrecto.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Comando errado.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Mauvaise commande.";
                                }
                            }
                            else if (Customer_FW[0] == 100)
                            {
                                try
                                {
                                    // For this unit kind, the NewFendavio flag chooses between two
                                    // file-name prefixes.
                                    if(NewFendavio)
                                        pretest_file = "http://updates.example/HCD-Lite/Pretest/NewFendavio_" + textBox1.Text.Substring(4, 5) + ".gbl";
                                    else
                                        pretest_file = "http://updates.example/HCD-Lite/Pretest/Fendavio_" + textBox1.Text.Substring(4, 5) + ".gbl";

                                    Pretest = true;
                                }
                                catch
                                {
                                    Pretest = false;
                                    if (Language == "中文")
                                        textBox11.Text = "無此指令。";
                                    else if (Language == "English")
                                        textBox11.Text = "Wrong Command.";
                                    else if (Language == "Español")
                                        textBox11.Text = "Comando incorrecto.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Comando errado.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Mauvaise commande.";
                                }
                            }

                            if (Pretest)
                            {

                                // The download, the probe and the "begin" handshake share this
                                // try, so a missing file, a network error or a port timeout before
                                // the transfer all show the no-test-file text.
                                try
                                {
                                    System.Net.WebClient Client = new System.Net.WebClient();

                                    // DownloadData fetches the whole image into GBL_buffer before
                                    // the unit is probed, so a failed download sends nothing to
                                    // the port.
                                    GBL_buffer = Client.DownloadData(pretest_file);
                                    comport.DiscardInBuffer();
                                    // This is the same Customer_FW probe as the install path; only
                                    // a reply that contains the identification text continues.
                                    comport.Write(Customer_FW, 0, 4);
                                    Thread.Sleep(50);
                                    string response = comport.ReadExisting();

                                    if (response.Contains("HCD-Lite"))
                                    {
                                        byte[] DataBuffer = GBL_buffer;

                                        if (System.IO.Path.GetExtension(pretest_file) == ".rhl")
                                        {
                                            byte[] FileDataBuffer = DataBuffer;
                                            byte[] NewDataBuffer = new byte[GBL_buffer.Length];

                                            for (long i = 0, j = 1; i < FileDataBuffer.Length; i++, j++)
                                            {
                                                NewDataBuffer[i] = FileDataBuffer[FileDataBuffer.Length - j];
                                                NewDataBuffer[i] = (byte)(NewDataBuffer[i] ^ 0x21);
                                                NewDataBuffer[i] = (byte)(NewDataBuffer[i] - 0x09);
                                                NewDataBuffer[i] = (byte)(NewDataBuffer[i] ^ 0x15);
                                            }

                                            DataBuffer = NewDataBuffer;
                                        }

                                        // Get Data Length
                                        int DataRemain = (0x80 - DataBuffer.Length % 0x80) % 0x80;
                                        // Padding and block count follow the install path: 0x1A
                                        // bytes up to the next multiple of 128.
                                        byte[] EmptyBuffer = new byte[DataRemain];

                                        if (DataRemain != 0)
                                        {
                                            for (int k = 0; k < DataRemain; k++) EmptyBuffer[k] = 0x1A;
                                        }

                                        byte[] FileDataBuffer1 = new byte[DataBuffer.Length + EmptyBuffer.Length];
                                        DataBuffer.CopyTo(FileDataBuffer1, 0);
                                        EmptyBuffer.CopyTo(FileDataBuffer1, DataBuffer.Length);
                                        
                                        

                                        int BlockNumber = FileDataBuffer1.Length / 0x80;

                                        // Unlike the install path, "1" is written and the marker
                                        // awaited only after the image has been downloaded and
                                        // padded.
                                        comport.Write("1");
                                        string RecvStr;
                                        RecvStr = comport.ReadTo("\0C");
                                        textBox11.Text = RecvStr;

                                        if (RecvStr.Contains("begin"))
                                        {
                                            int RetryCount = 0;
                                            int CurrentBlock = 0;
                                            int BlockCount = 1;
                                            int TotalCount = BlockNumber;

                                            byte[] PacketEOT = { 0x04 };          // End of transmission
                                            byte[] PacketETB = { 0x17 };

                                            try
                                            {
                                                // FileName here is the version text from the
                                                // command, so the progress reads, for example,
                                                // "Install 1.2.3".
                                                string FileName = textBox1.Text.Substring(4, 5);

                                                // The block loop matches the install path. Byte
                                                // block numbers wrap, each 128-byte block carries
                                                // its CRC-16, the code waits for an ACK after every
                                                // block, and EOT and ETB follow the last block.
                                                while ((RetryCount < 20) && (BlockNumber > 0))
                                                {
                                                    for (Byte j = 0x01; j <= 0xFF; j++, BlockCount++)
                                                    {
                                                        BlockNumber--;
                                                        comport.DiscardInBuffer();

                                                        byte[] PacketHead = { 0x01, Convert.ToByte(j), Convert.ToByte(0xFF - j) }; //SOH(0x01), Block Number, Inverted Block Number
                                                        comport.Write(PacketHead, 0, 3);

                                                        comport.Write(FileDataBuffer1, (BlockCount - 1) * 0x80, 0x80);

                                                        //循環冗餘校驗(CRC) (16bits)
                                                        ushort CheckSum = 0x0000;
                                                        for (int i = 0; i < 0x80; i++)
                                                        {
                                                            CheckSum = (ushort)(CheckSum ^ (FileDataBuffer1[i + (BlockCount - 1) * 0x80] << 8));
                                                            for (int j2 = 0; j2 < 8; j2++)
                                                            {
                                                                if ((CheckSum & 0x8000) != 0)
                                                                    CheckSum = (ushort)((CheckSum << 1) ^ 0x1021);
                                                                else
                                                                    CheckSum = (ushort)(CheckSum << 1);
                                                            }
                                                        }

                                                        byte[] Xmodem_CRC = { (byte)(CheckSum >> 8), (byte)(CheckSum & 0xFF) };

                                                        comport.Write(Xmodem_CRC, 0, 2);

                                                        // Here response is the local declared after the
                                                        // download, so the ACK text stored in it does not
                                                        // touch the response field used by the other
                                                        // commands.
                                                        response = comport.ReadTo("\x06"); // ACK
                                                        CurrentBlock++;
                                                        float percentage = Convert.ToSingle(CurrentBlock) / Convert.ToSingle(TotalCount);
                                                        string str_percentage = percentage.ToString("p0");

                                                        if (Language == "中文")
                                                            message_textbox = "安裝" + FileName + System.Environment.NewLine + "已完成：" + str_percentage;
                                                        else if (Language == "English")
                                                            message_textbox = "Install " + FileName + System.Environment.NewLine + "Completed : " + str_percentage;
                                                        else if (Language == "Español")
                                                            message_textbox = "Instalar el " + FileName + System.Environment.NewLine + "Completa : " + str_percentage;
                                                        else if (Language == "Português")
                                                            message_textbox = "Instalar " + FileName + System.Environment.NewLine + "Completo : " + str_percentage;
                                                        else if (Language == "Français")
                                                            message_textbox = "Installer " + FileName + System.Environment.NewLine + "Terminé : " + str_percentage;

                                                        textBox11.Text = message_textbox;

                                                        if (BlockNumber == 0)
                                                        {
                                                            comport.Write(PacketEOT, 0, 1);   // EOT (0x04)
                                                            Thread.Sleep(50);
                                                            comport.Write(PacketETB, 0, 1);   // ETB (0x17)
                                                            break; // 中斷 for 迴圈
                                                        }
                                                    }

                                                    if (RetryCount >= 20 || BlockNumber <= 0)
                                                        break; // 如果 retryCount 達到 20 或 BlockNumber 小於等於 0，結束迴圈

                                                }

                                                Thread.Sleep(1000);
                                                if (Language == "中文")
                                                    textBox11.Text = "安裝成功";
                                                else if (Language == "English")
                                                    textBox11.Text = "Install succeeded.";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Instalación exitosa.";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Instalação bem-sucedida.";
                                                else if (Language == "Français")
                                                    textBox11.Text = "IInstallation réussie.";

                                                // The closing sequence matches the install path:
                                                // "2", then InputDelay, then a direct call to the
                                                // switch's change handler.
                                                comport.Write("2");
                                                Thread.Sleep(InputDelay);

                                                EventArgs eArgs = new EventArgs();
                                                toggleSwitch1_CheckedChanged(toggleSwitch1, eArgs);
                                            }
                                            catch (Exception)
                                            {
                                                if (Language == "中文")
                                                    textBox11.Text = "載入失敗";
                                                else if (Language == "English")
                                                    textBox11.Text = "Load failed.";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Error en la carga.";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Falha no carregamento.";
                                                else if (Language == "Français")
                                                    textBox11.Text = "Le chargement a échoué.";
                                            }
                                        }
                                        else
                                        {
                                            if (Language == "中文")
                                                textBox11.Text = "載入失敗";
                                            else if (Language == "English")
                                                textBox11.Text = "Load failed.";
                                            else if (Language == "Español")
                                                textBox11.Text = "Error en la carga.";
                                            else if (Language == "Português")
                                                textBox11.Text = "Falha no carregamento.";
                                            else if (Language == "Français")
                                                textBox11.Text = "Le chargement a échoué.";
                                        }
                                    }
                                }
                                catch
                                {
                                    // Any failure before the block transfer ends here, whether it
                                    // is a download error, a probe error or a timeout waiting for
                                    // the marker.
                                    if (Language == "中文")
                                        textBox11.Text = "沒有安裝檔";
                                    else if (Language == "English")
                                        textBox11.Text = "No test file.";
                                    else if (Language == "Español")
                                        textBox11.Text = "No hay archivo de prueba.";
                                    else if (Language == "Português")
                                        textBox11.Text = "Nenhum ficheiro de teste.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Aucun fichier de test.";
                                }
                            }
                            else
                            {
                                if (Language == "中文")
                                    textBox11.Text = "無此指令。";
                                else if (Language == "English")
                                    textBox11.Text = "Wrong Command.";
                                else if (Language == "Español")
                                    textBox11.Text = "Comando incorrecto.";
                                else if (Language == "Português")
                                    textBox11.Text = "Comando errado.";
                                else if (Language == "Français")
                                    textBox11.Text = "Mauvaise commande.";
                            }
                        }
                        else
                        {

                        }
                    }
                    else
                    {
                        if (Language == "中文")
                        {
                            textBox11.Text = "尚未連線。";
                            Tip("尚未連線。", 1);
                        }
                        else if (Language == "English")
                        {
                            textBox11.Text = "No connection.";
                            Tip("No connection.", 1);
                        }
                        else if (Language == "Español")
                        {
                            textBox11.Text = "Sin conexión.";
                            Tip("Sin conexión.", 1);
                        }
                        else if (Language == "Português")
                        {
                            textBox11.Text = "Sem conexão.";
                            Tip("Sem conexão.", 1);
                        }
                        else if (Language == "Français")
                        {
                            textBox11.Text = "Aucune connexion.";
                            Tip("Aucune connexion.", 1);
                        }
                    }
                }
                else if (textBox1.Text == "recoverlite")
                {
                    // recoverlite neither checks toggleSwitch1 nor resets the receive pause event.
                    // It writes "2" at once and collects whatever text arrives within 50 ms.
                    try
                    {
                        comport.Write("2"); // RBL Mode.
                        Thread.Sleep(50);
                        string response = comport.ReadExisting();

                        // Only a reply carrying the identification text leads to a recovery; any
                        // other reply is reported as no recovery needed.
                        if (response.Contains("HCD-Lite"))
                        {
                            // The variant name found in the reply picks the Lite_ver entry that
                            // holds the release version and the file-name prefix to use. The
                            // longer variant name is tested before the shorter name it contains,
                            // since Contains on the shorter one would also match the longer.
                            if (response.Contains("MHZ"))
                            {
                                // int.Parse throws on a non-numeric Lite_ver entry, and the outer
                                // catch shows the recover-failed text.
                                Lite_Master_FW_ver = int.Parse(Lite_ver[1]);
                                // The version integer becomes a major.minor.0 file name: 215 gives
                                // 215/100 = 2 and (215 % 100)/10 = 1, so "2.1.0". The units digit
                                // is not used.
                                gbl_info = @"http://updates.example/HCD-Lite/Release/MHZ_" + (Lite_Master_FW_ver / 100) + "." + ((Lite_Master_FW_ver % 100) / 10) + ".0.gbl";
                            }
                            else if (response.Contains("SYVELIX"))
                            {
                                Lite_Master_FW_ver = int.Parse(Lite_ver[2]);
                                gbl_info = @"http://updates.example/HCD-Lite/Release/SYVELIX_" + (Lite_Master_FW_ver / 100) + "." + ((Lite_Master_FW_ver % 100) / 10) + ".0.gbl";
                            }
                            else if (response.Contains("TW"))
                            {
                                Lite_Master_FW_ver = int.Parse(Lite_ver[3]);
                                gbl_info = @"http://updates.example/HCD-Lite/Release/Taiwan_" + (Lite_Master_FW_ver / 100) + "." + ((Lite_Master_FW_ver % 100) / 10) + ".0.gbl";
                            }
                            else if (response.Contains("NewFendavio"))
                            {
                                Lite_Master_FW_ver = int.Parse(Lite_ver[5]);
                                gbl_info = @"http://updates.example/HCD-Lite/Release/NewFendavio_" + (Lite_Master_FW_ver / 100) + "." + ((Lite_Master_FW_ver % 100) / 10) + ".0.gbl";
                            }
                            else if (response.Contains("Fendavio"))
                            {
                                Lite_Master_FW_ver = int.Parse(Lite_ver[4]);
                                gbl_info =  @"http://updates.example/HCD-Lite/Release/Fendavio_" + (Lite_Master_FW_ver / 100) + "." + ((Lite_Master_FW_ver % 100) / 10) + ".0.gbl";
                            }

                            try
                            {
                                System.Net.WebClient Client = new System.Net.WebClient();

                                // The release image is downloaded whole. A failed download lands
                                // in the inner catch as the recover-failed text.
                                GBL_buffer = Client.DownloadData(gbl_info);
                                byte[] DataBuffer = GBL_buffer;

                                if (System.IO.Path.GetExtension(gbl_info) == ".rhl")
                                {
                                    byte[] FileDataBuffer = DataBuffer;
                                    byte[] NewDataBuffer = new byte[GBL_buffer.Length];

                                    for (long i = 0, j = 1; i < FileDataBuffer.Length; i++, j++)
                                    {
                                        NewDataBuffer[i] = FileDataBuffer[FileDataBuffer.Length - j];
                                        NewDataBuffer[i] = (byte)(NewDataBuffer[i] ^ 0x21);
                                        NewDataBuffer[i] = (byte)(NewDataBuffer[i] - 0x09);
                                        NewDataBuffer[i] = (byte)(NewDataBuffer[i] ^ 0x15);
                                    }

                                    DataBuffer = NewDataBuffer;
                                }

                                // Get Data Length
                                int DataRemain = (0x80 - DataBuffer.Length % 0x80) % 0x80;
                                byte[] EmptyBuffer = new byte[DataRemain];

                                if (DataRemain != 0)
                                {
                                    for (int k = 0; k < DataRemain; k++) EmptyBuffer[k] = 0x1A;
                                }

                                byte[] FileDataBuffer1 = new byte[DataBuffer.Length + EmptyBuffer.Length];
                                DataBuffer.CopyTo(FileDataBuffer1, 0);
                                EmptyBuffer.CopyTo(FileDataBuffer1, DataBuffer.Length);



                                // The block count is taken from the padded length, e.g. 384 bytes
                                // give 3 blocks.
                                int BlockNumber = FileDataBuffer1.Length / 0x80;

                                // Same "1" and "\0C" handshake as the other block transfers; the
                                // text before the marker is shown and must contain "begin".
                                comport.Write("1");
                                string RecvStr;
                                RecvStr = comport.ReadTo("\0C");
                                textBox11.Text = RecvStr;

                                if (RecvStr.Contains("begin"))
                                {
                                    int RetryCount = 0;
                                    int CurrentBlock = 0;
                                    int BlockCount = 1;
                                    int TotalCount = BlockNumber;

                                    byte[] PacketEOT = { 0x04 };          // End of transmission
                                    byte[] PacketETB = { 0x17 };

                                    try
                                    {
                                        while ((RetryCount < 20) && (BlockNumber > 0))
                                        {
                                            for (Byte j = 0x01; j <= 0xFF; j++, BlockCount++)
                                            {
                                                BlockNumber--;
                                                comport.DiscardInBuffer();

                                                byte[] PacketHead = { 0x01, Convert.ToByte(j), Convert.ToByte(0xFF - j) }; //SOH(0x01), Block Number, Inverted Block Number
                                                comport.Write(PacketHead, 0, 3);

                                                comport.Write(FileDataBuffer1, (BlockCount - 1) * 0x80, 0x80);

                                                //循環冗餘校驗(CRC) (16bits)
                                                ushort CheckSum = 0x0000;
                                                for (int i = 0; i < 0x80; i++)
                                                {
                                                    CheckSum = (ushort)(CheckSum ^ (FileDataBuffer1[i + (BlockCount - 1) * 0x80] << 8));
                                                    for (int j2 = 0; j2 < 8; j2++)
                                                    {
                                                        if ((CheckSum & 0x8000) != 0)
                                                            CheckSum = (ushort)((CheckSum << 1) ^ 0x1021);
                                                        else
                                                            CheckSum = (ushort)(CheckSum << 1);
                                                    }
                                                }

                                                byte[] Xmodem_CRC = { (byte)(CheckSum >> 8), (byte)(CheckSum & 0xFF) };

                                                comport.Write(Xmodem_CRC, 0, 2);

                                                response = comport.ReadTo("\x06"); // ACK
                                                CurrentBlock++;
                                                float percentage = Convert.ToSingle(CurrentBlock) / Convert.ToSingle(TotalCount);
                                                string str_percentage = percentage.ToString("p0");

                                                // Progress shows Lite_Master_FW_ver as a plain
                                                // integer, e.g. "Recover 215", rather than the
                                                // dotted form used in the file name.
                                                if (Language == "中文")
                                                    message_textbox = "修復 " + Lite_Master_FW_ver + System.Environment.NewLine + "已完成：" + str_percentage;
                                                else if (Language == "English")
                                                    message_textbox = "Recover " + Lite_Master_FW_ver + System.Environment.NewLine + "Completed : " + str_percentage;
                                                else if (Language == "Español")
                                                    message_textbox = "Recuperación el " + Lite_Master_FW_ver + System.Environment.NewLine + "Completa : " + str_percentage;
                                                else if (Language == "Português")
                                                    message_textbox = "Recuperação " + Lite_Master_FW_ver + System.Environment.NewLine + "Completo : " + str_percentage;
                                                else if (Language == "Français")
                                                    message_textbox = "Récupérer " + Lite_Master_FW_ver + System.Environment.NewLine + "Terminé : " + str_percentage;

                                                textBox11.Text = message_textbox;

                                                if (BlockNumber == 0)
                                                {
                                                    comport.Write(PacketEOT, 0, 1);   // EOT (0x04)
                                                    Thread.Sleep(50);
                                                    comport.Write(PacketETB, 0, 1);   // ETB (0x17)
                                                    break; // 中斷 for 迴圈
                                                }
                                            }

                                            if (RetryCount >= 20 || BlockNumber <= 0)
                                                break; // 如果 retryCount 達到 20 或 BlockNumber 小於等於 0，結束迴圈

                                        }

                                        Thread.Sleep(1000);
                                        if (Language == "中文")
                                            textBox11.Text = "修復成功";
                                        else if (Language == "English")
                                            textBox11.Text = "Recover succeeded";
                                        else if (Language == "Español")
                                            textBox11.Text = "Recuperación exitosa";
                                        else if (Language == "Português")
                                            textBox11.Text = "Recuperação bem-sucedida";
                                        else if (Language == "Français")
                                            textBox11.Text = "Récupération réussie";

                                        // Recovery ends by writing "2", waiting 500 ms and setting
                                        // toggleSwitch1.Checked to true, where install and test
                                        // call the change handler directly.
                                        comport.Write("2");
                                        Thread.Sleep(500);
                                        toggleSwitch1.Checked = true;
                                    }
                                    catch (Exception)
                                    {
                                        if (Language == "中文")
                                            textBox11.Text = "載入失敗";
                                        else if (Language == "English")
                                            textBox11.Text = "Load failed.";
                                        else if (Language == "Español")
                                            textBox11.Text = "Error en la carga.";
                                        else if (Language == "Português")
                                            textBox11.Text = "Falha no carregamento.";
                                        else if (Language == "Français")
                                            textBox11.Text = "Le chargement a échoué.";
                                    }
                                }
                                else
                                {
                                    if (Language == "中文")
                                        textBox11.Text = "載入失敗";
                                    else if (Language == "English")
                                        textBox11.Text = "Load Failed";
                                    else if (Language == "Español")
                                        textBox11.Text = "Carga fallida";
                                    else if (Language == "Português")
                                        textBox11.Text = "Falha no carregamento.";
                                    else if (Language == "Français")
                                        textBox11.Text = "Le chargement a échoué.";
                                }
                            }
                            catch
                            {
                                if (Language == "中文")
                                    textBox11.Text = "修復失敗";
                                else if (Language == "English")
                                    textBox11.Text = "Recover failed";
                                else if (Language == "Español")
                                    textBox11.Text = "Error de recuperación";
                                else if (Language == "Português")
                                    textBox11.Text = "Falha na recuperação";
                                else if (Language == "Français")
                                    textBox11.Text = "La récupération a échoué";
                            }
                        }
                        else
                        {
                            if (Language == "中文")
                                textBox11.Text = "無須修復";
                            else if (Language == "English")
                                textBox11.Text = "No recover needed.";
                            else if (Language == "Español")
                                textBox11.Text = "No es necesaria ninguna recuperación.";
                            else if (Language == "Português")
                                textBox11.Text = "Não é necessária recuperação.";
                            else if (Language == "Français")
                                textBox11.Text = "Aucune récupération nécessaire.";
                        }
                    }
                    catch (Exception)
                    {
                        if (Language == "中文")
                            textBox11.Text = "修復失敗";
                        else if (Language == "English")
                            textBox11.Text = "Recover failed";
                        else if (Language == "Español")
                            textBox11.Text = "Error de recuperación";
                        else if (Language == "Português")
                            textBox11.Text = "Falha na recuperação";
                        else if (Language == "Français")
                            textBox11.Text = "La récupération a échoué";
                    }
                }
                else if (textBox1.Text == "recover900")
                {
                    // recover900 pauses receiving and then reopens the port itself, so it can run
                    // without an existing connection.
                    pauseEvent_Receive.Reset();

                    // 開啟 COM
                    try
                    {
                        // The port is closed first so its name can be changed, which SerialPort
                        // does not allow while the port is open.
                        if (comport.IsOpen)
                            comport.Close();

                        comport.BaudRate = 38400; // 固定Baud rate為38400

                        ports = SerialPort.GetPortNames();
                        // The last name returned by GetPortNames is used. With no ports at all,
                        // Last() throws and the catch shows the recover-failed text.
                        comport.PortName = ports.Last();

                        if (comport.IsOpen == false)
                            comport.Open();

                        // HCD900CMD is cleared so that only a reply received in the countdown
                        // below can end it.
                        HCD900CMD = null;
                        comport.DiscardInBuffer();
                        // For up to ten one-second windows, the countdown text is updated and the
                        // port watched, and any non-null result, whatever its content, ends the
                        // wait. A reply in the third window stops at i = 2, after the text has
                        // shown 8 seconds.
                        for (int i = 0; i < 10; i++)
                        {
                            if (Language == "中文")
                                textBox11.Text = "請在" + (10 - i) + "秒內重開HCD900。";
                            else if (Language == "English")
                                textBox11.Text = "Restart HCD900 within " + (10 - i) + " seconds";
                            else if (Language == "Español")
                                textBox11.Text = "Apague y encienda la HCD900 antes de " + (10 - i) + " segundos.";
                            else if (Language == "Português")
                                textBox11.Text = "Desligue e volte a ligar o HCD900 em " + (10 - i) + " segundos.";
                            else if (Language == "Français")
                                textBox11.Text = "Redémarrez le HCD900 dans les " + (10 - i) + " secondes.";

                            HCD900CMD = ReceiveByteDataWithTimeout(1000, 7);

                            if (HCD900CMD != null)
                            {
                                break;
                            }
                        }
                        
                        // If no reply came in any of the ten windows, the code goes straight to
                        // the recover-failed text.
                        if (HCD900CMD != null)
                        {
                           
                            string readbuffer = "";
                            HCD900CMD = null;
                            comport.DiscardInBuffer();
                            // This 0x10 frame gets 5000 ms. Only a reply starting 55 55 01 FF
                            // continues to recovery, and any other reply, or none, shows the
                            // no-recovery-needed text.
                            comport.Write(new byte[] { 0x55, 0x55, 0x10, 0x00, 0xF0, 0x04 }, 0, 6);
                            HCD900CMD = ReceiveByteDataWithTimeout(5000, 5);

                            if (HCD900CMD != null)
                                readbuffer = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");

                            // Check Interface Power
                            if (readbuffer == "555501FF")
                            {
                                readbuffer = "";
                                comport.DiscardInBuffer();
                                SendDataBuffer = new byte[] { 0x55, 0x55, 0x00, 0x00, 0x00, 0x04 };
                                comport.Write(SendDataBuffer, 0, 6);

                                // The 14-byte reply to the ping+version frame is passed to
                                // CheckHCD900CMD before its first four bytes are compared.
                                HCD900CMD = ReceiveByteDataWithTimeout(InputDelay, 14);
                                CheckHCD900CMD(HCD900CMD);
                                // 判斷是否是900
                                if (HCD900CMD != null)
                                    readbuffer = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");
                                
                                if (readbuffer == @"55550100")
                                {
                                    // A good reply marks the unit as the non-Lite kind and fills
                                    // the info labels before anything is flashed.
                                    Lite_900 = false;

                                    label4.BackColor = Color.LightYellow;
                                    label5.BackColor = Color.LightYellow;

                                    // The version is built from reply bytes 6 and 7 as four hex
                                    // digits, then a dot, then byte 8: bytes 10 25 03 give
                                    // "1025.03". A reply shorter than 9 bytes throws here into the
                                    // recover-failed catch.
                                    HCD900_Customer_ver = BitConverter.ToString(HCD900CMD, 6, 2).Replace("-", "") + "." + BitConverter.ToString(HCD900CMD, 8, 1).Replace("-", "");//7 6
                                    string HCD900_Customer_ID = BitConverter.ToString(HCD900CMD, 4, 2).Replace("-", ""); //2 3

                                    // The hex text is parsed as a decimal number with the
                                    // invariant culture, so the dot is read correctly under any
                                    // system locale. A byte containing A to F makes the parse
                                    // throw into the recover-failed catch.
                                    HCD900_Customer_FW_ver = double.Parse(HCD900_Customer_ver, System.Globalization.CultureInfo.InvariantCulture);

                                    // The boot family is the version divided by 100 and truncated:
                                    // 1025.03 gives 10. Values 10 and 12 share one name, 11, 20
                                    // and 30 each have their own, and any other value leaves
                                    // Customer_Boot as it was.
                                    double Customer_Boot_ver = Math.Truncate(HCD900_Customer_FW_ver / 100);
                                    // Check Boot ver for 900 customer
                                    if ((Customer_Boot_ver == 10) || (Customer_Boot_ver == 12))
                                        Customer_Boot = "Fenlavia Spain";
                                    else if (Customer_Boot_ver == 11)
                                        Customer_Boot = "SYVELIX";
                                    else if (Customer_Boot_ver == 20)
                                        Customer_Boot = "Taiwan";
                                    else if (Customer_Boot_ver == 30)
                                        Customer_Boot = "Fendavio";

                                    // \r separates the label lines: label4 holds the captions and
                                    // label5 the matching values, with the SN line left empty.
                                    label4.Text = "Model : " + "\rBoot : " + "\rVersion : " + "\rSN : ";
                                    label5.Text = "HCD-900" + "\r" + Customer_Boot + "\r" + HCD900_Customer_ver + "\r";

                                    if (Language == "中文")
                                        textBox11.Text = "修復中...";
                                    else if (Language == "English")
                                        textBox11.Text = "Recover HCD900...";
                                    else if (Language == "Español")
                                        textBox11.Text = "Recuperar HCD900...";
                                    else if (Language == "Português")
                                        textBox11.Text = "Recuperação HCD-900...";
                                    else if (Language == "Français")
                                        textBox11.Text = "Récupérer HCD900...";

                                    hex_info = "http://updates.example/updata/Release/";

                                    // The release file name pairs the version just read with the
                                    // one 0.01 below it: "1025.03" gives "TO 1025.03 FROM
                                    // U1025.02.hex". Unlike the 14-character install, this path
                                    // needs no directory listing before downloading.
                                    hex_file = "TO " + HCD900_Customer_ver + " FROM U" + (HCD900_Customer_FW_ver - 0.01).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ".hex";

                                    byte[] DataBuffer = null;

                                    try
                                    {
                                        // A download or parse failure sets OpenFile false, which
                                        // leads to the recover-failed text and a Tip pointing at
                                        // the network connection.
                                        string[] FileRawData = DownloadHexFile(hex_info + hex_file);
                                        DataBuffer = ParseHexFile(FileRawData);
                                        OpenFile = true;
                                    }
                                    catch (Exception)
                                    {
                                        OpenFile = false;
                                    }

                                    if (OpenFile)
                                    {
                                        // The flash follows the install path without its opening
                                        // check-address frame. It sends set address and erase,
                                        // then stuffed 256-byte pages, each of which must be
                                        // answered with 55550102.
                                        comport.DiscardInBuffer();
                                        SendDataBuffer = new byte[] { 0x55, 0x55, 0x09, 0x00, 0xF7, 0x04 }; //set address
                                        comport.Write(SendDataBuffer, 0, 6);

                                        ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 7);
                                        comport.DiscardInBuffer();
                                        SendDataBuffer = new byte[] { 0x55, 0x55, 0x03, 0x53, 0x00, 0x00, 0x00, 0xAA, 0x04 }; //erase
                                        comport.Write(SendDataBuffer, 0, 9);

                                        ReceiveDataBuffer = ReceiveByteDataWithTimeout(InputDelay, 7);
                                        List<byte> installHEX = new List<byte>();
                                        byte[] send_256byte = new byte[259];

                                        int packet_number = DataBuffer.Length / 256;
                                        // installok starts false, so an image under 256 bytes
                                        // gives zero pages and ends in the install-failed text.
                                        Boolean installok = false;

                                        // Each page frame is built exactly as in the install path:
                                        // page index low byte first, 0x05 stuffing before 0x04,
                                        // 0x05 and 0x55, a negated-sum checksum from the 0x02
                                        // onward, and a closing 0x04.
                                        for (int j = 0; j < packet_number; j++)   //每一個封包配置
                                        {
                                            installHEX.Clear();
                                            datastart = new byte[] { 0x55, 0x55, 0x02, 0xFF };
                                            send_256byte[0] = 0x00;
                                            send_256byte[1] = (byte)(j);
                                            send_256byte[2] = (byte)(j / 256);
                                            Array.Copy(DataBuffer, j * 256, send_256byte, 3, 256);
                                            foreach (byte b in send_256byte)
                                            {
                                                if (b == 4 || b == 5 || b == 0x55)
                                                {
                                                    installHEX.Add(0x05);
                                                }
                                                installHEX.Add(b);
                                            }
                                            installHEX.InsertRange(0, datastart);

                                            byte sum = 0;
                                            for (int i = 2; i < installHEX.Count; i++)
                                            {
                                                if (i < installHEX.Count - 1 && installHEX[i] == 0x05 &&
                                                    (installHEX[i + 1] == 0x04 || installHEX[i + 1] == 0x05 || installHEX[i + 1] == 0x55))
                                                {
                                                    i++;
                                                }
                                                sum -= installHEX[i];
                                            }
                                            if (sum == 4 || sum == 5 || sum == 0x55)
                                                installHEX.Add(0x05); //HTrans
                                            installHEX.Add(sum);

                                            // Add End Byte(0x04,) for tx frame data. 
                                            installHEX.Add(0x04);

                                            byte[] SendData = installHEX.ToArray();
                                            ReceiveDataBuffer = null;
                                            readbuffer = "";
                                            comport.Write(SendData, 0, SendData.Length);         //Byte 1~264
                                            ReceiveDataBuffer = ReceiveByteDataWithTimeout(1000, 7);

                                            if (ReceiveDataBuffer != null)
                                                readbuffer = BitConverter.ToString(ReceiveDataBuffer, 0, 4).Replace("-", "");

                                            if (readbuffer == "55550102")
                                            {
                                                // The progress text shows HCD900_Customer_ver, the
                                                // version read at the start of this recovery, with
                                                // (j + 1) over packet_number as the percentage.
                                                float percentage = Convert.ToSingle(j + 1) / Convert.ToSingle(packet_number);
                                                string str_percentage = percentage.ToString("p0");

                                                if (Language == "中文")
                                                    message_textbox = "修復 " + HCD900_Customer_ver + System.Environment.NewLine + "已完成：" + str_percentage;
                                                else if (Language == "English")
                                                    message_textbox = "Recover " + HCD900_Customer_ver + System.Environment.NewLine + "Completed : " + str_percentage;
                                                else if (Language == "Español")
                                                    message_textbox = "Recuperación el " + HCD900_Customer_ver + System.Environment.NewLine + "Completa : " + str_percentage;
                                                else if (Language == "Português")
                                                    message_textbox = "Recuperação " + HCD900_Customer_ver + System.Environment.NewLine + "Completo : " + str_percentage;
                                                else if (Language == "Français")
                                                    message_textbox = "Récupérer " + HCD900_Customer_ver + System.Environment.NewLine + "Terminé : " + str_percentage;

                                                textBox11.Text = message_textbox;

                                                installok = true;
                                            }
                                            else
                                            {
                                                installok = false;
                                                break;
                                            }
                                        }

                                        Thread.Sleep(200);

                                        if (installok)
                                        {
                                            // Both verification frames wait only InputDelay here,
                                            // where the install path allows 6000 and 5000 ms.
                                            comport.DiscardInBuffer();
                                            HCD900CMD = null;
                                            comport.DiscardInBuffer();
                                            SendDataBuffer = new byte[] { 0x55, 0x55, 0x01, 0x00, 0xFF, 0x04 }; //check addr
                                            comport.Write(SendDataBuffer, 0, 6);
                                            HCD900CMD = ReceiveByteDataWithTimeout(InputDelay, 21);

                                            HCD900CMD = null;
                                            comport.DiscardInBuffer();
                                            SendDataBuffer = new byte[] { 0x55, 0x55, 0x00, 0x00, 0x00, 0x04 };//ping+VERSION
                                            comport.Write(SendDataBuffer, 0, 6);

                                            HCD900CMD = ReceiveByteDataWithTimeout(InputDelay, 17);
                                            readbuffer = "";
                                            if (HCD900CMD != null)
                                                readbuffer = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");

                                            if (readbuffer == "55550100")
                                            {
                                                if (Language == "中文")
                                                    textBox11.Text = "修復成功";
                                                else if (Language == "English")
                                                    textBox11.Text = "Recover succeeded";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Recuperación exitosa";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Recuperação bem-sucedida";
                                                else if (Language == "Français")
                                                    textBox11.Text = "Récupération réussie";

                                                // Load Database for new Firmware.
                                                this_database_file = Application.StartupPath + @"\lib\RemoteDatabase_" + HCD900_Customer_ver.Substring(0, 4) + ".xls";
                                                // The cached database file named from the first four
                                                // characters of the version read during this
                                                // recovery is deleted if it exists, e.g.
                                                // RemoteDatabase_1025.xls for "1025.03".
                                                if (File.Exists(this_database_file))
                                                    File.Delete(this_database_file);

                                                // OpenToggleSwitch(true) follows a verified
                                                // recovery; the uninstall path passes false.
                                                OpenToggleSwitch(true);
                                            }
                                            else
                                            {
                                                if (Language == "中文")
                                                    textBox11.Text = "修復失敗";
                                                else if (Language == "English")
                                                    textBox11.Text = "Recover failed";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Error de recuperación";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Falha na recuperação";
                                                else if (Language == "Français")
                                                    textBox11.Text = "La récupération a échoué";
                                            }

                                        }
                                        else
                                        {
                                            // A page that was not acknowledged ends here; the text
                                            // is the install-failed one, not a recovery message.
                                            if (Language == "中文")
                                                textBox11.Text = "安裝失敗";
                                            else if (Language == "English")
                                                textBox11.Text = "Install failed";
                                            else if (Language == "Español")
                                                textBox11.Text = "La instalación falló";
                                            else if (Language == "Português")
                                                textBox11.Text = "Falha na instalação";
                                            else if (Language == "Français")
                                                textBox11.Text = "L'installation a échoué";
                                        }
                                    }
                                    else
                                    {
                                        // OpenFile is false only when the download or parse threw,
                                        // so both the text and the Tip point to the network
                                        // connection.
                                        if (Language == "中文")
                                        {
                                            textBox11.Text = "修復失敗";
                                            Tip("修復失敗，請確認網路是否連線。", 2);
                                        }
                                        else if (Language == "English")
                                        {
                                            textBox11.Text = "Recover failed.";
                                            Tip("Recover failed, check the Internet.", 2);
                                        }
                                        else if (Language == "Español")
                                        {
                                            textBox11.Text = "Error de recuperación.";
                                            Tip("Error de recuperación, verifique la conexión a Internet.", 2);
                                        }
                                        else if (Language == "Português")
                                        {
                                            textBox11.Text = "Falha na recuperação.";
                                            Tip("Falha na recuperação, verifique a conexão com a Internet.", 2);
                                        }
                                        else if (Language == "Français")
                                        {
                                            textBox11.Text = "La récupération a échoué.";
                                            Tip("La récupération a échoué, vérifiez la connexion Internet.", 2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the 0x10 frame's reply did not start with 55 55 01
                                // FF.
                                if (Language == "中文")
                                    textBox11.Text = "無須修復";
                                else if (Language == "English")
                                    textBox11.Text = "No recover needed.";
                                else if (Language == "Español")
                                    textBox11.Text = "No es necesaria ninguna recuperación.";
                                else if (Language == "Português")
                                    textBox11.Text = "Não é necessária recuperação.";
                                else if (Language == "Français")
                                    textBox11.Text = "Aucune récupération nécessaire.";
                            }
                        }
                        else
                        {
                            // Reached when none of the ten countdown windows produced a reply.
                            if (Language == "中文")
                                textBox11.Text = "修復失敗";
                            else if (Language == "English")
                                textBox11.Text = "Recover failed";
                            else if (Language == "Español")
                                textBox11.Text = "Error de recuperación";
                            else if (Language == "Português")
                                textBox11.Text = "Falha na recuperação";
                            else if (Language == "Français")
                                textBox11.Text = "La récupération a échoué";
                        }
                    }
                    catch (Exception)
                    {
                        // Failures to open or name the port, an empty port list, short replies and
                        // version text that will not parse all end here.
                        if (Language == "中文")
                            textBox11.Text = "修復失敗";
                        else if (Language == "English")
                            textBox11.Text = "Recover failed";
                        else if (Language == "Español")
                            textBox11.Text = "Error de recuperación";
                        else if (Language == "Português")
                            textBox11.Text = "Falha na recuperação";
                        else if (Language == "Français")
                            textBox11.Text = "La récupération a échoué";
                    }
                }
                else if(textBox1.Text == "copyeeprom")
                {
                    // copyeeprom loads a text file of hex bytes into EEPROM without touching the
                    // port. If the dialog is cancelled, nothing changes.
                    OpenFileDialog DialogFile = new OpenFileDialog();
                    DialogFile.RestoreDirectory = false;
                    DialogFile.Multiselect = false;

                    if (Language == "中文")
                    {
                        DialogFile.Title = "請選擇檔案";
                        DialogFile.Filter = "所有檔案(*.*)|*.*";
                    }
                    else
                    {
                        DialogFile.Title = "Select File";
                        DialogFile.Filter = "All Files(*.*)|*.*";
                    }

                    try
                    {
                        // Show file
                        if (DialogFile.ShowDialog() == DialogResult.OK)
                        {
                            string filePath = DialogFile.FileName;
                            extension = System.IO.Path.GetExtension(filePath);

                            // Only the .txt extension, compared exactly, is accepted; anything
                            // else sets Program false and shows a format Tip.
                            if (extension == ".txt")
                            {
                                string fileContent = File.ReadAllText(filePath);
                                
                                // Content without a single space character is first passed through
                                // DecryptContent with encryptionKey1. Files that contain spaces
                                // are parsed as they stand.
                                if(!fileContent.Contains(" "))
                                {
                                    fileContent = DecryptContent(fileContent, encryptionKey1);
                                }

                                List<byte> byteList = new List<byte>();
                                // Lines are split on Environment.NewLine, which is CR LF on
                                // Windows, and blank lines are dropped; each line is then trimmed
                                // and split on spaces. "0A FF 10" yields 0x0A, 0xFF, 0x10. A file
                                // with bare LF line ends stays one line, and a token that spans a
                                // line break then fails to parse.
                                string[] lines = fileContent.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string line in lines)
                                {
                                    string[] hexValues = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string hexValue in hexValues)
                                    {
                                        // Each token must be one hex byte; with HexNumber, "1ff"
                                        // overflows a byte and fails. A failure throws
                                        // FormatException, caught below as a file error, before
                                        // any byte reaches EEPROM.
                                        if (byte.TryParse(hexValue, System.Globalization.NumberStyles.HexNumber, null, out byte result))
                                        {
                                            byteList.Add(result);
                                            
                                        }
                                        else
                                        {
                                            throw new FormatException($"無法解析的十六進制數字: {hexValue}");
                                        }
                                    }
                                }

                                byte[] hexBytes = byteList.ToArray();
                                // ee_count becomes the parsed byte count. The copy uses the shared
                                // counter i, and a file with more bytes than EEPROM holds throws
                                // IndexOutOfRangeException into the file-error catch after the
                                // earlier bytes have been copied.
                                ee_count = hexBytes.Length;

                                for (i = 0; i < ee_count; i++)
                                    EEPROM[i] = hexBytes[i];

                                // ShowEEPROM receives the byte count, and Program is set true only
                                // after the copy and the display have both completed.
                                ShowEEPROM(ee_count);

                                Program = true;
                            }
                            else
                            {
                                Program = false;
                                if (Language == "中文")
                                    Tip("檔案格式錯誤。", 2);
                                else if (Language == "English")
                                    Tip("File Format Error.", 2);
                                else if (Language == "Español")
                                    Tip("Error de formato de archivo.", 2);
                                else if (Language == "Português")
                                    Tip("Erro no formato do ficheiro.", 2);
                                else if (Language == "Français")
                                    Tip("Erreur de format de fichier.", 2);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Program = false;
                        if (Language == "中文")
                            Tip("檔案資料錯誤。", 2);
                        else if (Language == "English")
                            Tip("File error.", 2);
                        else if (Language == "Español")
                            Tip("Error de formato de archivo.", 2);
                        else if (Language == "Português")
                            Tip("Erro no formato do ficheiro.", 2);
                        else if (Language == "Français")
                            Tip("Erreur de format de fichier.", 2);
                    }
                }
                else
                {
                    // Any text that matched no command shows the wrong-command text and sends
                    // nothing to the port.
                    if (Language == "中文")
                        textBox11.Text = "無此指令。";
                    else if (Language == "English")
                        textBox11.Text = "Wrong Command.";
                    else if (Language == "Español")
                        textBox11.Text = "Comando incorrecto.";
                    else if (Language == "Português")
                        textBox11.Text = "Comando errado.";
                    else if (Language == "Français")
                        textBox11.Text = "Mauvaise commande.";
                }

                // The command box is cleared after every handled Enter that reaches this point,
                // whether or not the command succeeded.
                textBox1.Text = "";
            }
        }
    }
}
