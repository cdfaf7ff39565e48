/*
 * Click handlers for the main form: one writes the in-memory EEPROM buffer to a connected device
 * over comport, one starts a reproduce operation for the selected grid row, and one clears the
 * loaded state. Writing takes one of two paths. With Lite_900 set, it sends 4-byte 0x66 commands,
 * expects a plain "OK" text reply and streams raw 16-byte chunks. Otherwise it builds escaped,
 * checksummed frames of 128 data bytes and checks a 12-byte reply for each frame while
 * pauseEvent_Receive is held reset. Both write paths read shared form state: toggleSwitch1 for the
 * connection, Program and FileZoom for loaded data, IC and Brand for chip and layout, and Language
 * for message text. The clear handler sets Program and FileZoom to false and deselects comboBox2,
 * so the other two handlers report missing data until new data is loaded.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {
        //write
        private void button_WOC2_Click(object sender, EventArgs e)
        {
            // The whole write is gated on toggleSwitch1. When it is unchecked, only the localized
            // "No connection" message at the end runs and nothing is sent on comport.
            if (toggleSwitch1.Checked == true)
            {
                // Only the Fenlavia brand depends on WriteEEData; every other brand passes this
                // check whatever its value. A refusal names the brand taken from comboBox1.
                if (Brand != "Fenlavia" || WriteEEData == true)
                {
                    // Program must be true before anything is written. When it is false, which is
                    // how button_WOC4 leaves it, the "No Data" branch near the end runs instead.
                    if (Program == true)
                    {
                        // Lite_900 chooses the text-reply protocol with raw 16-byte chunks. The
                        // else branch uses the framed protocol with per-frame replies and pauses
                        // the receive path while it runs.
                        if (Lite_900 == true)
                        {
                            // Any exception thrown by Write, ReadExisting or ReadTo inside this
                            // block ends in the localized "Write Fail" message in the catch. A
                            // TimeoutException from ReadTo is one example.
                            try
                            {
                                // Opening command. Its reply is not awaited by a blocking read;
                                // the code sleeps a fixed 50 ms and then takes whatever has
                                // arrived.
                                comport.Write(new byte[] { 0x66, 0x00, 0x00, 0x00 }, 0, 4);
                                Thread.Sleep(50);
                                // ReadExisting returns only the bytes already received, decoded as
                                // text. The reply must be exactly "OK", so a reply that is late,
                                // split or has extra characters makes the if below false, and the
                                // handler ends with no message.
                                string response1 = comport.ReadExisting();

                                if (response1 == "OK")
                                {
                                    // Drops anything received after the OK, so later reads on this
                                    // path start from an empty input buffer.
                                    comport.DiscardInBuffer();
                                    // This Language chain repeats throughout the file. Only these
                                    // five exact values set the text; any other Language value
                                    // leaves textBox11 as it was.
                                    if (Language == "中文")
                                        textBox11.Text = "寫入中...";
                                    else if (Language == "English")
                                        textBox11.Text = "Writing...";
                                    else if (Language == "Español")
                                        textBox11.Text = "Escritura...";
                                    else if (Language == "Português")
                                        textBox11.Text = "Escrita...";
                                    else if (Language == "Français")
                                        textBox11.Text = "En écrivant...";

                                    // SelectedIndex -1 means no memory format is chosen in
                                    // comboBox2. The device then gets the 0x66 FF 00 00 command
                                    // instead of a chip command, and the user is asked to choose a
                                    // format. No reply is read on this branch.
                                    if (comboBox2.SelectedIndex == -1)
                                    {
                                        comport.Write(new byte[] { 0x66, 0xFF, 0x00, 0x00 }, 0, 4);

                                        if (Language == "中文")
                                        {
                                            textBox11.Text = "請選擇記憶體格式";
                                            Tip("請選擇記憶體格式", 2);
                                        }
                                        else if (Language == "English")
                                        {
                                            textBox11.Text = "Choose manufacturer.";
                                            Tip("Choose manufacturer.", 2);
                                        }
                                        else if (Language == "Español")
                                        {
                                            textBox11.Text = "Elige Fabricante.";
                                            Tip("Elige Fabricante.", 2);
                                        }
                                        else if (Language == "Português")
                                        {
                                            textBox11.Text = "Escolha o fabricante.";
                                            Tip("Escolha o fabricante.", 2);
                                        }
                                        else if (Language == "Français")
                                        {
                                            textBox11.Text = "Choisissez le fabricant.";
                                            Tip("Choisissez le fabricant.", 2);
                                        }
                                    }
                                    else if (IC == "24C16")
                                    {
                                        // Chip command for 24C16. The chip commands on this path
                                        // share the prefix 0x66 02 00 and differ only in the
                                        // fourth byte, here 0x00.
                                        comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x00 }, 0, 4);
                                        Thread.Sleep(50);
                                        string response2 = comport.ReadExisting();

                                        // The data is streamed only after an exact "OK". Any other
                                        // reply leaves this branch with no message.
                                        if (response2 == "OK")
                                        {
                                            comport.DiscardInBuffer();
                                            // The loop sends 128 chunks of 16 bytes, the Write
                                            // offset being i * 16, so it covers EEPROM[0..2047].
                                            // The counter i is not declared here but is a member
                                            // of the form, so after the loop it holds 128.
                                            for (i = 0; i < 128; i++)
                                            {
                                                comport.Write(EEPROM, i * 16, 16);
                                                // At 20 ms per chunk, the 128 chunks take about 2.56
                                                // s of sleeping in total.
                                                Thread.Sleep(20);

                                                // The text is refreshed every 50 chunks, using
                                                // integer division. At i = 0 it shows 2 sec, at i =
                                                // 50 it shows 1 sec and at i = 100 it shows 0 sec.
                                                if (i % 50 == 0)
                                                {
                                                    if (Language == "中文")
                                                        textBox11.Text = "寫入中...";
                                                    else if (Language == "English")
                                                        textBox11.Text = "Writing...";
                                                    else if (Language == "Español")
                                                        textBox11.Text = "Escritura...";
                                                    else if (Language == "Português")
                                                        textBox11.Text = "Escrita...";
                                                    else if (Language == "Français")
                                                        textBox11.Text = "En écrivant...";
                                                    textBox11.Text += "  " + (2 - i / 50) + " sec";
                                                }
                                            }

                                            // ReadTo blocks until the text "OK" appears in the
                                            // input and returns what came before it. It is bounded
                                            // only by comport.ReadTimeout; a TimeoutException goes
                                            // to the catch below, so the completion message is
                                            // shown only after that OK.
                                            string response3 = comport.ReadTo("OK");

                                            if (Language == "中文")
                                                textBox11.Text = "寫入完成!";
                                            else if (Language == "English")
                                                textBox11.Text = "Write Completed!";
                                            else if (Language == "Español")
                                                textBox11.Text = "Escribir Completada!";
                                            else if (Language == "Português")
                                                textBox11.Text = "Gravação concluída!";
                                            else if (Language == "Français")
                                                textBox11.Text = "Écriture terminée!";
                                        }
                                    }
                                    else if (IC == "24C32")
                                    {
                                        // One brand value takes chip code 0x0B in the fourth byte;
                                        // every other brand uses 0x01 for 24C32.
                                        if (Brand == "GO 500")
                                            comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x0B }, 0, 4);
                                        else
                                            comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x01 }, 0, 4);
                                        Thread.Sleep(50);
                                        string response2 = comport.ReadExisting();

                                        if (response2 == "OK")
                                        {
                                            // 256 chunks of 16 bytes cover EEPROM[0..4095], about
                                            // 5.1 s at 20 ms each. The countdown 5 - i/50 shows 5
                                            // at i = 0 and reaches 0 at i = 250.
                                            for (i = 0; i < 256; i++)
                                            {
                                                comport.Write(EEPROM, i * 16, 16);
                                                Thread.Sleep(20);

                                                if (i % 50 == 0)
                                                {
                                                    if (Language == "中文")
                                                        textBox11.Text = "寫入中...";
                                                    else if (Language == "English")
                                                        textBox11.Text = "Writing...";
                                                    else if (Language == "Español")
                                                        textBox11.Text = "Escritura...";
                                                    else if (Language == "Português")
                                                        textBox11.Text = "Escrita...";
                                                    else if (Language == "Français")
                                                        textBox11.Text = "En écrivant...";
                                                    textBox11.Text += "  " + (5 - i / 50) + " sec";
                                                }
                                            }

                                            // The device must send "OK" after the last chunk, as
                                            // in the 24C16 branch, before the completion text is
                                            // set.
                                            string response3 = comport.ReadTo("OK");

                                            if (Language == "中文")
                                                textBox11.Text = "寫入完成!";
                                            else if (Language == "English")
                                                textBox11.Text = "Write Completed!";
                                            else if (Language == "Español")
                                                textBox11.Text = "Escribir Completada!";
                                            else if (Language == "Português")
                                                textBox11.Text = "Gravação concluída!";
                                            else if (Language == "Français")
                                                textBox11.Text = "Écriture terminée!";
                                        }
                                    }
                                    else if (IC == "24C64")
                                    {
                                        // Chip code 0x02 selects 24C64 on this path.
                                        comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x02 }, 0, 4);
                                        Thread.Sleep(50);
                                        string response2 = comport.ReadExisting();

                                        if (response2 == "OK")
                                        {
                                            // 512 chunks of 16 bytes cover EEPROM[0..8191], about
                                            // 10.2 s at 20 ms each. The countdown 10 - i/50 shows
                                            // 10 at i = 0 and reaches 0 at i = 500.
                                            for (i = 0; i < 512; i++)
                                            {
                                                comport.Write(EEPROM, i * 16, 16);
                                                Thread.Sleep(20);

                                                if (i % 50 == 0)
                                                {
                                                    if (Language == "中文")
                                                        textBox11.Text = "寫入中...";
                                                    else if (Language == "English")
                                                        textBox11.Text = "Writing...";
                                                    else if (Language == "Español")
                                                        textBox11.Text = "Escritura...";
                                                    else if (Language == "Português")
                                                        textBox11.Text = "Escrita...";
                                                    else if (Language == "Français")
                                                        textBox11.Text = "En écrivant...";
                                                    textBox11.Text += "  " + (10 - i / 50) + " sec";
                                                }
                                            }

                                            string response3 = comport.ReadTo("OK");

                                            if (Language == "中文")
                                                textBox11.Text = "寫入完成!";
                                            else if (Language == "English")
                                                textBox11.Text = "Write Completed!";
                                            else if (Language == "Español")
                                                textBox11.Text = "Escribir Completada!";
                                            else if (Language == "Português")
                                                textBox11.Text = "Gravação concluída!";
                                            else if (Language == "Français")
                                                textBox11.Text = "Écriture terminée!";
                                        }
                                    }
                                    else if (IC == "93C46-8")
                                    {
                                        comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x03 }, 0, 4);
                                    }
                                    else if (IC == "93C46-16")
                                    {
                                        comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x04 }, 0, 4);
                                    }
                                    else if (IC == "93C66-8")
                                    {
                                        comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x05 }, 0, 4);
                                    }
                                    else if (IC == "93C66-16")
                                    {
                                        // Two brand values send chip code 0x0C and 1024 bytes.
                                        // Every other brand sends code 0x06 and 512 bytes.
                                        if (Brand == "NEO-JCM TM 126" || Brand == "NEO-JCM TM 2G 126")
                                        {
                                            comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x0C }, 0, 4);
                                            Thread.Sleep(50);
                                            string response2 = comport.ReadExisting();

                                            if (response2 == "OK")
                                            {
                                                comport.DiscardInBuffer();
                                                // 64 chunks of 16 bytes cover EEPROM[0..1023] at 15
                                                // ms each, about 0.96 s.
                                                for (i = 0; i < 64; i++)
                                                {
                                                    comport.Write(EEPROM, i * 16, 16);
                                                    Thread.Sleep(15);

                                                    // The text is refreshed at i = 0, 30 and 60, but the
                                                    // countdown divides by 50, so it shows 5, 5 and then
                                                    // 4 sec.
                                                    if (i % 30 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (5 - i / 50) + " sec";
                                                    }
                                                }

                                                // This loop sends nothing. It sleeps 187 more times
                                                // at 15 ms, about 2.8 s, and keeps the countdown
                                                // going: i = 100 shows 3, i = 150 shows 2, i = 200
                                                // shows 1 and i = 250 shows 0. ReadTo runs after it.
                                                for (i = 64; i < 251; i++)
                                                {
                                                    Thread.Sleep(15);

                                                    if (i % 50 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (5 - i / 50) + " sec";
                                                    }
                                                }

                                                // The completion text waits for the device's "OK",
                                                // exactly as in the other branches.
                                                string response3 = comport.ReadTo("OK");

                                                if (Language == "中文")
                                                    textBox11.Text = "寫入完成!";
                                                else if (Language == "English")
                                                    textBox11.Text = "Write Completed!";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Escribir Completada!";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Gravação concluída!";
                                                else if (Language == "Français")
                                                    textBox11.Text = "Écriture terminée!";
                                            }
                                        }
                                        else
                                        {
                                            // Chip code 0x06 covers the 512-byte layout of
                                            // 93C66-16 for every brand except the two above.
                                            comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x06 }, 0, 4);
                                            Thread.Sleep(50);
                                            string response2 = comport.ReadExisting();

                                            if (response2 == "OK")
                                            {
                                                comport.DiscardInBuffer();
                                                // 32 chunks of 16 bytes cover EEPROM[0..511], about
                                                // 0.48 s at 15 ms each. Only i = 0 and i = 30
                                                // refresh the text, and both show 2 sec.
                                                for (i = 0; i < 32; i++)
                                                {
                                                    comport.Write(EEPROM, i * 16, 16);
                                                    Thread.Sleep(15);

                                                    if (i % 30 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (2 - i / 50) + " sec";
                                                    }
                                                }

                                                // This is a wait without sending: 69 iterations of
                                                // 15 ms, about 1 s. The countdown shows 1 sec at i =
                                                // 50 and 0 sec at i = 100.
                                                for (i = 32; i < 101; i++)
                                                {
                                                    Thread.Sleep(15);

                                                    if (i % 50 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (2 - i / 50) + " sec";
                                                    }
                                                }

                                                string response3 = comport.ReadTo("OK");

                                                if (Language == "中文")
                                                    textBox11.Text = "寫入完成!";
                                                else if (Language == "English")
                                                    textBox11.Text = "Write Completed!";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Escribir Completada!";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Gravação concluída!";
                                                else if (Language == "Français")
                                                    textBox11.Text = "Écriture terminée!";
                                            }
                                        }
                                    }
                                    else if (IC == "93C86-8")
                                    {
                                        // Chip code 0x07 selects 93C86-8.
                                        comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x07 }, 0, 4);
                                        Thread.Sleep(50);
                                        string response2 = comport.ReadExisting();

                                        if (response2 == "OK")
                                        {
                                            comport.DiscardInBuffer();
                                            // 128 chunks of 16 bytes cover EEPROM[0..2047] at 15
                                            // ms each. At i = 0 the countdown shows 14 sec and at
                                            // i = 100 it shows 12 sec.
                                            for (i = 0; i < 128; i++)
                                            {
                                                comport.Write(EEPROM, i * 16, 16);
                                                Thread.Sleep(15);

                                                if (i % 50 == 0)
                                                {
                                                    if (Language == "中文")
                                                        textBox11.Text = "寫入中...";
                                                    else if (Language == "English")
                                                        textBox11.Text = "Writing...";
                                                    else if (Language == "Español")
                                                        textBox11.Text = "Escritura...";
                                                    else if (Language == "Português")
                                                        textBox11.Text = "Escrita...";
                                                    else if (Language == "Français")
                                                        textBox11.Text = "En écrivant...";
                                                    textBox11.Text += "  " + (14 - i / 50) + " sec";
                                                }
                                            }

                                            // This loop sleeps 573 times at 15 ms, about 8.6 s,
                                            // with no data sent. The countdown continues until it
                                            // shows 0 at i = 700, and then ReadTo waits for "OK".
                                            for (i = 128; i < 701; i++)
                                            {
                                                Thread.Sleep(15);

                                                if (i % 50 == 0)
                                                {
                                                    if (Language == "中文")
                                                        textBox11.Text = "寫入中...";
                                                    else if (Language == "English")
                                                        textBox11.Text = "Writing...";
                                                    else if (Language == "Español")
                                                        textBox11.Text = "Escritura...";
                                                    else if (Language == "Português")
                                                        textBox11.Text = "Escrita...";
                                                    else if (Language == "Français")
                                                        textBox11.Text = "En écrivant...";
                                                    textBox11.Text += "  " + (14 - i / 50) + " sec";
                                                }
                                            }

                                            string response3 = comport.ReadTo("OK");

                                            if (Language == "中文")
                                                textBox11.Text = "寫入完成!";
                                            else if (Language == "English")
                                                textBox11.Text = "Write Completed!";
                                            else if (Language == "Español")
                                                textBox11.Text = "Escribir Completada!";
                                            else if (Language == "Português")
                                                textBox11.Text = "Gravação concluída!";
                                            else if (Language == "Français")
                                                textBox11.Text = "Écriture terminée!";
                                        }
                                    }
                                    else if (IC == "93C86-16")
                                    {
                                        // Two brand values send chip code 0x0D and 4096 bytes.
                                        // Every other brand sends code 0x08 and 2048 bytes.
                                        if (Brand == "NEO-JCM TM 500" || Brand == "NEO-JCM TM 2G 500")
                                        {
                                            comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x0D }, 0, 4);
                                            Thread.Sleep(50);
                                            string response2 = comport.ReadExisting();

                                            if (response2 == "OK")
                                            {
                                                comport.DiscardInBuffer();
                                                // 256 chunks of 16 bytes cover EEPROM[0..4095],
                                                // about 3.8 s at 15 ms each. The countdown starts at
                                                // 14 sec.
                                                for (i = 0; i < 256; i++)
                                                {
                                                    comport.Write(EEPROM, i * 16, 16);
                                                    Thread.Sleep(15);

                                                    if (i % 50 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (14 - i / 50) + " sec";
                                                    }
                                                }

                                                // 445 idle iterations of 15 ms, about 6.7 s, follow
                                                // the data. The countdown reaches 0 at i = 700
                                                // before the blocking ReadTo.
                                                for (i = 256; i < 701; i++)
                                                {
                                                    Thread.Sleep(15);

                                                    if (i % 50 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (14 - i / 50) + " sec";
                                                    }
                                                }

                                                string response3 = comport.ReadTo("OK");

                                                if (Language == "中文")
                                                    textBox11.Text = "寫入完成!";
                                                else if (Language == "English")
                                                    textBox11.Text = "Write Completed!";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Escribir Completada!";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Gravação concluída!";
                                                else if (Language == "Français")
                                                    textBox11.Text = "Écriture terminée!";
                                            }
                                        }
                                        else
                                        {
                                            // This branch handles the 2048-byte layout of
                                            // 93C86-16, using chip code 0x08.
                                            comport.Write(new byte[] { 0x66, 0x02, 0x00, 0x08 }, 0, 4);
                                            Thread.Sleep(50);
                                            string response2 = comport.ReadExisting();

                                            if (response2 == "OK")
                                            {
                                                comport.DiscardInBuffer();
                                                // 128 chunks of 16 bytes cover EEPROM[0..2047]. The
                                                // countdown here starts at 10 sec, not 14.
                                                for (i = 0; i < 128; i++)
                                                {
                                                    comport.Write(EEPROM, i * 16, 16);
                                                    Thread.Sleep(15);

                                                    if (i % 50 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (10 - i / 50) + " sec";
                                                    }
                                                }

                                                // 373 idle iterations of 15 ms, about 5.6 s, follow
                                                // the data. The countdown shows 0 at i = 500.
                                                for (i = 128; i < 501; i++)
                                                {
                                                    Thread.Sleep(15);

                                                    if (i % 50 == 0)
                                                    {
                                                        if (Language == "中文")
                                                            textBox11.Text = "寫入中...";
                                                        else if (Language == "English")
                                                            textBox11.Text = "Writing...";
                                                        else if (Language == "Español")
                                                            textBox11.Text = "Escritura...";
                                                        else if (Language == "Português")
                                                            textBox11.Text = "Escrita...";
                                                        else if (Language == "Français")
                                                            textBox11.Text = "En écrivant...";
                                                        textBox11.Text += "  " + (10 - i / 50) + " sec";
                                                    }
                                                }

                                                string response3 = comport.ReadTo("OK");

                                                if (Language == "中文")
                                                    textBox11.Text = "寫入完成!";
                                                else if (Language == "English")
                                                    textBox11.Text = "Write Completed!";
                                                else if (Language == "Español")
                                                    textBox11.Text = "Escribir Completada!";
                                                else if (Language == "Português")
                                                    textBox11.Text = "Gravação concluída!";
                                                else if (Language == "Français")
                                                    textBox11.Text = "Écriture terminée!";
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // The exception is swallowed. The user sees only the localized
                                // failure text and tip, not which step failed.
                                if (Language == "中文")
                                {
                                    textBox11.Text = "寫入失敗!";
                                    Tip("寫入失敗!", 2);
                                }
                                else if (Language == "English")
                                {
                                    textBox11.Text = "Write Fail!";
                                    Tip("Write Fail!", 2);
                                }
                                else if (Language == "Español")
                                {
                                    textBox11.Text = "Error de escritura!";
                                    Tip("Error de escritura!", 2);
                                }
                                else if (Language == "Português")
                                {
                                    textBox11.Text = "Falha na gravação!";
                                    Tip("Falha na gravação!", 2);
                                }
                                else if (Language == "Français")
                                {
                                    textBox11.Text = "Échec de l'écriture!";
                                    Tip("Échec de l'écriture!", 2);
                                }
                            }
                        }
                        else
                        {
                            // Held reset while this handler exchanges frames on the port. The Set
                            // at the end of either branch comes after the result message.
                            pauseEvent_Receive.Reset();
                            // This is the framed path. The "Writing..." text is set before the
                            // format check, so the prompt below replaces it when no format is
                            // chosen.
                            if (Language == "中文")
                                textBox11.Text = "寫入中...";
                            else if (Language == "English")
                                textBox11.Text = "Writing...";
                            else if (Language == "Español")
                                textBox11.Text = "Escritura...";
                            else if (Language == "Português")
                                textBox11.Text = "Escrita...";
                            else if (Language == "Français")
                                textBox11.Text = "En écrivant...";

                            // ee_checkcount counts the bytes the device acknowledged in this run.
                            // It must start at 0 so that it can equal ee_count only after every
                            // frame of this write, and ee_flag false so that an earlier write's
                            // result is not shown when this one fails before a frame is answered.
                            ee_checkcount = 0;
                            ee_flag = false;
                            // ee_overtime is also cleared at the start of every framed write.
                            ee_overtime = false;

                            // When no format is selected, nothing is sent on this path, unlike the
                            // Lite_900 path, which sends 0x66 FF 00 00. Only the prompt is shown.
                            if (comboBox2.SelectedIndex == -1)
                            {
                                if (Language == "中文")
                                {
                                    textBox11.Text = "請選擇記憶體格式";
                                    Tip("請選擇記憶體格式", 2);
                                }
                                else if (Language == "English")
                                {
                                    textBox11.Text = "Choose manufacturer.";
                                    Tip("Choose manufacturer.", 2);
                                }
                                else if (Language == "Español")
                                {
                                    textBox11.Text = "Elige Fabricante.";
                                    Tip("Elige Fabricante.", 2);
                                }
                                else if (Language == "Português")
                                {
                                    textBox11.Text = "Escolha o fabricante.";
                                    Tip("Escolha o fabricante.", 2);
                                }
                                else if (Language == "Français")
                                {
                                    textBox11.Text = "Choisissez le fabricant.";
                                    Tip("Choisissez le fabricant.", 2);
                                }
                                // This Set is needed because this branch returns without reaching
                                // the Set at the end. Without it, pauseEvent_Receive would stay
                                // reset after the prompt.
                                pauseEvent_Receive.Set();
                            }
                            else
                            {
                                // This table sets four values for the frames below. ee_type is the
                                // first address byte, ee_count is the total bytes to send (always
                                // a multiple of 128), and ee_SEL1 and ee_SEL2 are the fourth and
                                // fifth address bytes. If IC matches none of these values, the
                                // four fields keep whatever an earlier run left in them.
                                if (IC == "24C16")
                                {
                                    ee_type = 0x00;
                                    // 2048 bytes make 16 frames of 128 bytes.
                                    ee_count = 2048;
                                    ee_SEL1 = 0x00;
                                    ee_SEL2 = 0x00;
                                }
                                else if (IC == "24C32")
                                {
                                    ee_type = 0x01;
                                    ee_count = 4096;
                                    // One brand value sets ee_SEL1 to 0x04 for 24C32. Every other
                                    // brand uses 0x00.
                                    if (Brand == "GO 500")
                                    {
                                        ee_SEL1 = 0x04;
                                        ee_SEL2 = 0x00;
                                    }
                                    else
                                    {
                                        ee_SEL1 = 0x00;
                                        ee_SEL2 = 0x00;
                                    }
                                }
                                else if (IC == "24C64")
                                {
                                    ee_type = 0x01;
                                    ee_count = 8192;
                                    // One brand value sets ee_SEL1 to 0x03 for 24C64. Every other
                                    // brand uses 0x00.
                                    if (Brand == "SRT 1000")
                                    {
                                        ee_SEL1 = 0x03;
                                        ee_SEL2 = 0x00;
                                    }
                                    else
                                    {
                                        ee_SEL1 = 0x00;
                                        ee_SEL2 = 0x00;
                                    }
                                }
                                else if (IC == "93C46-8")
                                {
                                    // Both 93C46 formats send 128 bytes, a single frame, and
                                    // differ only in ee_type.
                                    ee_type = 0x04;
                                    ee_count = 128;
                                    ee_SEL1 = 0x00;
                                    ee_SEL2 = 0x00;
                                }
                                else if (IC == "93C46-16")
                                {
                                    ee_type = 0x03;
                                    ee_count = 128;
                                    ee_SEL1 = 0x00;
                                    ee_SEL2 = 0x00;
                                }
                                else if (IC == "93C66-8")
                                {
                                    ee_type = 0x06;
                                    ee_count = 512;
                                    ee_SEL1 = 0x00;
                                    ee_SEL2 = 0x00;
                                }
                                else if (IC == "93C66-16")
                                {
                                    // For these two brand values, ee_count is 1024 and ee_SEL1
                                    // starts at 0x01. Because they also get loop_count 2, this is
                                    // sent as two passes of 512 bytes.
                                    if (Brand == "NEO-JCM TM 126" || Brand == "NEO-JCM TM 2G 126")
                                    {
                                        ee_type = 0x05;
                                        ee_count = 1024;
                                        ee_SEL1 = 0x01;
                                        ee_SEL2 = 0x00;
                                    }
                                    else
                                    {
                                        ee_type = 0x05;
                                        // Other brands send a single 512-byte pass of 4 frames for
                                        // 93C66-16.
                                        ee_count = 512;
                                        ee_SEL1 = 0x00;
                                        ee_SEL2 = 0x00;
                                    }
                                }
                                else if (IC == "93C86-8")
                                {
                                    ee_type = 0x08;
                                    ee_count = 2048;
                                    ee_SEL1 = 0x00;
                                    ee_SEL2 = 0x00;
                                }
                                else if (IC == "93C86-16")
                                {
                                    // For these four brand values, ee_count is 4096 and ee_SEL1
                                    // starts at 0x01. They also get loop_count 2, so the data goes
                                    // in two passes of 2048 bytes each.
                                    if (Brand == "NEO-JCM TM 500" || Brand == "NEO-JCM TM 2G 500" || Brand == "ERREKA 500" || Brand == "ERREKA 1000")
                                    {
                                        ee_type = 0x07;
                                        ee_count = 4096;
                                        ee_SEL1 = 0x01;
                                        ee_SEL2 = 0x00;
                                    }
                                    else
                                    {
                                        ee_type = 0x07;
                                        ee_count = 2048;
                                        ee_SEL1 = 0x00;
                                        ee_SEL2 = 0x00;
                                    }
                                }

                                // An exception at any step stops all remaining frames. ee_flag
                                // keeps the value set by the last accepted frame, or false if no
                                // frame was accepted.
                                try
                                {
                                    comport.DiscardInBuffer();

                                    // loop_count depends only on Brand, not on IC. These six brand
                                    // values split ee_count into two passes and toggle ee_SEL1
                                    // between the passes; every other brand uses one pass.
                                    if (Brand == "NEO-JCM TM 126" || Brand == "NEO-JCM TM 2G 126" || Brand == "NEO-JCM TM 500" || Brand == "NEO-JCM TM 2G 500" || Brand == "ERREKA 500" || Brand == "ERREKA 1000")
                                        loop_count = 2;
                                    else
                                        loop_count = 1;

                                    // state holds the uppercase hex text of the latest reply. It
                                    // is checked once per frame.
                                    string state = "";

                                    // length is declared with j but is advanced in the inner
                                    // loop's iterator, so it is never reset between passes and
                                    // counts bytes across the whole run. For a 1024-byte, two-pass
                                    // write it is 0, 128, 256 and 384 in the first pass and 512 to
                                    // 896 in the second.
                                    for (int j = 0, length = 0; j < loop_count; j++)
                                    {
                                        // k is the address within the current pass, stepping by
                                        // 128 up to ee_count / loop_count. A one-pass write of
                                        // 2048 bytes sends 16 frames, with k from 0 to 1920.
                                        for (int k = 0; k < ee_count / loop_count; k += 128, length += 128)
                                        {
                                            // The 5-byte address header is the chip code, k as a
                                            // big-endian 16-bit value, then SEL1 and SEL2. For k =
                                            // 384 the middle bytes are 0x01 and 0x80; the (byte)
                                            // cast keeps only the low 8 bits.
                                            byte[] addr = new byte[] { ee_type, (byte)(k >> 8), ((byte)k), ee_SEL1, ee_SEL2 };

                                            List<byte> cmd = new List<byte>();
                                            byte checksum;
                                            // Each frame carries 133 unescaped bytes: 5 header
                                            // bytes and then 128 data bytes. l - 5 maps l = 5..132
                                            // onto data offsets 0..127 from k.
                                            for (int l = 0; l < 133; l++)
                                            {
                                                byte[] value;
                                                if (l < 5)
                                                {
                                                    value = new byte[] { addr[l] };
                                                }
                                                else
                                                {
                                                    // When ee_SEL1 is 0 for the two-pass brands, data is
                                                    // read from the second half of the buffer, 512 bytes
                                                    // on for the 1024-byte layout or 2048 bytes on for
                                                    // the 4096-byte layout. With SEL1 starting at 1, the
                                                    // first pass sends EEPROM[0..511] and the second
                                                    // sends EEPROM[512..1023] to the same k addresses.
                                                    if (ee_SEL1 == 0 && (Brand == "NEO-JCM TM 126" || Brand == "NEO-JCM TM 2G 126"))
                                                        value = new byte[] { EEPROM[l + k + 512 - 5] };
                                                    else if (ee_SEL1 == 0 && (Brand == "NEO-JCM TM 500" || Brand == "NEO-JCM TM 2G 500" || Brand == "ERREKA 500" || Brand == "ERREKA 1000"))
                                                        value = new byte[] { EEPROM[l + k + 2048 - 5] };
                                                    else
                                                        value = new byte[] { EEPROM[l + k - 5] };
                                                }

                                                // Every 0x04, 0x05 or 0x55 gets a 0x05 prefix,
                                                // because those values serve as terminator, escape
                                                // and preamble in this frame. A data byte 0x55 is
                                                // therefore sent as 05 55, and the frame can grow
                                                // past 133 bytes.
                                                foreach (byte x in value)
                                                {
                                                    if (x == 0x04 || x == 0x05 || x == 0x55)
                                                    {
                                                        cmd.Add(0x05);
                                                    }
                                                    cmd.Add(x);
                                                }
                                            }
                                            // The preamble 55 55 34 01 is inserted after escaping,
                                            // so these four bytes are never prefixed.
                                            cmd.InsertRange(0, new byte[] { 0x55, 0x55, 0x34, 0x01 });

                                            // The checksum is 0 minus every unescaped byte from
                                            // index 2 onward, modulo 256; the 55 55 preamble is
                                            // left out. For the first two bytes, 0x00 - 0x34 -
                                            // 0x01 = 0xCB, and each header and data byte is then
                                            // subtracted from that.
                                            checksum = 0x00;
                                            for (int m = 2; m < cmd.Count; m++)
                                            {
                                                // The bounds test keeps cmd[m + 1] inside the list
                                                // when m is on the last byte.
                                                if (m < cmd.Count - 1)
                                                {
                                                    // An escape pair counts as the escaped byte alone:
                                                    // the 0x05 prefix is skipped and the byte after it
                                                    // is subtracted. A data 0x05 is always sent as 05
                                                    // 05, so the sequence 05 05 05 04 is read as the
                                                    // data bytes 05 and 04.
                                                    if (cmd[m] == 0x05 && (cmd[m + 1] == 0x04 || cmd[m + 1] == 0x05 || cmd[m + 1] == 0x55))
                                                    {
                                                        m++;
                                                        checksum -= cmd[m];
                                                        continue;
                                                    }
                                                }
                                                checksum -= cmd[m];
                                            }

                                            // The checksum is escaped by the same rule, so a
                                            // checksum of 0x55 ends the frame as 05 55 04.
                                            if (checksum == 0x04 || checksum == 0x05 || checksum == 0x55)
                                                cmd.Add(0x05);

                                            cmd.Add(checksum);
                                            // An unescaped 0x04 ends the frame. Because of the
                                            // escaping, no other unescaped 0x04 can appear in it.
                                            cmd.Add(0x04);
                                            byte[] byteCmd = cmd.ToArray();
                                            // Stale input is dropped right before sending, so the
                                            // reply read next belongs to this frame.
                                            comport.DiscardInBuffer();
                                            comport.Write(byteCmd, 0, byteCmd.Length);

                                            // Called with 1000 and 12; only the first 12 bytes of
                                            // what comes back are examined below. HCD900CMD is a
                                            // form member and is also passed to CheckHCD900CMD.
                                            HCD900CMD = ReceiveByteDataWithTimeout(1000, 12);
                                            byte[] result = HCD900CMD.ToArray();
                                            CheckHCD900CMD(HCD900CMD);

                                            // BitConverter.ToString gives text like "55-55-01-34",
                                            // and removing the dashes leaves two hex characters
                                            // per byte. For example, character offset 18 is byte
                                            // 9.
                                            if (HCD900CMD != null)
                                                state = BitConverter.ToString(HCD900CMD, 0, 12).Replace("-", string.Empty);

                                            // A frame is accepted only when the reply starts 55 55
                                            // 01 34 and byte 9 is 00. Anything else marks the
                                            // write failed and ends the current pass.
                                            if (state.Substring(0, 8) == "55550134" && state.Substring(18, 2) == "00")
                                            {
                                                // k always steps by 128, so k % 4 is always 0 and
                                                // the text is refreshed on every accepted frame.
                                                if (k % 4 == 0)
                                                {
                                                    if (Language == "中文")
                                                        textBox11.Text = "寫入中...";
                                                    else if (Language == "English")
                                                        textBox11.Text = "Writing...";
                                                    else if (Language == "Español")
                                                        textBox11.Text = "Escritura...";
                                                    // The shown seconds are the remaining frames divided
                                                    // by 4. For ee_count 2048 (16 frames) this shows 4
                                                    // at length 0, 2 at length 1024 and 0 on the last
                                                    // frame, where (16 - 15) / 4 is 0.
                                                    textBox11.Text += "  " + ((ee_count / 128) - (length / 128)) / 4 + " sec";
                                                }
                                                // ee_checkcount grows across both passes. It equals
                                                // ee_count only when all ee_count / 128 frames are
                                                // accepted, so one rejected frame keeps ee_flag
                                                // false for the rest of the run.
                                                ee_checkcount += 128;

                                                if (ee_checkcount == ee_count)
                                                    ee_flag = true;
                                                else
                                                    ee_flag = false;
                                            }
                                            else
                                            {
                                                // The break leaves only the k loop. The j loop still
                                                // toggles ee_SEL1, and the second pass of a two-pass
                                                // brand still sends its frames, but ee_flag cannot
                                                // become true again.
                                                ee_flag = false;
                                                break;
                                            }
                                        }

                                        // This toggle runs after every pass for the six two-pass
                                        // brands. With SEL1 starting at 0x01, the first pass uses
                                        // SEL1 1 and the second uses SEL1 0, and that 0 is what
                                        // makes the data step read the second half of the buffer.
                                        if (Brand == "NEO-JCM TM 126" || Brand == "NEO-JCM TM 2G 126" || Brand == "NEO-JCM TM 500" || Brand == "NEO-JCM TM 2G 500" || Brand == "ERREKA 500" || Brand == "ERREKA 1000")
                                        {
                                            if (ee_SEL1 == 0)
                                                ee_SEL1 = 0x01;
                                            else
                                                ee_SEL1 = 0x00;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // This appends to the status text. For the five recognised
                                    // Language values, the result message below replaces it.
                                    textBox11.Text += "Write failed: " + ex.Message;
                                }

                                // Runs after every framed write, whether it succeeded or failed,
                                // and before the result is shown.
                                ResetInputTimer();

                                // ee_flag is true only when every frame of this run was accepted,
                                // as tracked by ee_checkcount.
                                if (ee_flag)
                                {
                                    if (Language == "中文")
                                    {
                                        textBox11.Text = "寫入完成!";
                                        Tip("寫入完成!", 3);
                                    }
                                    else if (Language == "English")
                                    {
                                        textBox11.Text = "Write completed!";
                                        Tip("Write completed!", 3);
                                    }
                                    else if (Language == "Español")
                                    {
                                        textBox11.Text = "Escribir completada!";
                                        Tip("Escribir completada!", 3);
                                    }
                                    else if (Language == "Português")
                                    {
                                        textBox11.Text = "Gravação concluída!";
                                        Tip("Gravação concluída!", 2);
                                    }
                                    else if (Language == "Français")
                                    {
                                        textBox11.Text = "Écriture terminée!";
                                        Tip("Écriture terminée!", 2);
                                    }
                                }
                                else
                                {
                                    if (Language == "中文")
                                    {
                                        textBox11.Text = "寫入失敗!";
                                        Tip("寫入失敗!", 2);
                                    }
                                    else if (Language == "English")
                                    {
                                        textBox11.Text = "Write failed!";
                                        Tip("Write failed!", 2);
                                    }
                                    else if (Language == "Español")
                                    {
                                        textBox11.Text = "Error al escribir!";
                                        Tip("Error de escritura!", 2);
                                    }
                                    else if (Language == "Português")
                                    {
                                        textBox11.Text = "Falha na gravação!";
                                        Tip("Falha na gravação!", 2);
                                    }
                                    else if (Language == "Français")
                                    {
                                        textBox11.Text = "Échec de l'écriture!";
                                        Tip("Échec de l'écriture!", 2);
                                    }
                                }

                                // Releases the pause on both success and failure, and only after
                                // the result text is set.
                                pauseEvent_Receive.Set();
                            }
                        }
                    }
                    else
                    {
                        // This branch runs when Program is false, so no write command is sent.
                        if (Language == "中文")
                        {
                            textBox11.Text = "沒有資料!";
                            Tip("沒有資料!", 1);
                        }
                        else if (Language == "English")
                        {
                            textBox11.Text = "No Data!";
                            Tip("No Data!", 1);
                        }
                        else if (Language == "Español")
                        {
                            textBox11.Text = "Sin datos!";
                            Tip("Sin datos!", 3);
                        }
                        else if (Language == "Português")
                        {
                            textBox11.Text = "Sem dados.";
                            Tip("Sem dados.", 1);
                        }
                        else if (Language == "Français")
                        {
                            textBox11.Text = "Aucune donnée.";
                            Tip("Aucune donnée.", 1);
                        }
                    }
                }
                else
                {
                    // This branch runs when the Fenlavia brand check fails. The message names
                    // whatever text comboBox1 shows.
                    if (Language == "中文")
                    {
                        textBox11.Text = "您沒有 " + comboBox1.Text + " 的寫入權限。";
                        Tip("您沒有 " + comboBox1.Text + " 的寫入權限。", 1);
                    }
                    else if (Language == "English")
                    {
                        textBox11.Text = "No write permission for " + comboBox1.Text + ".";
                        Tip("No write permission for " + comboBox1.Text + ".", 1);
                    }
                    else if (Language == "Español")
                    {
                        textBox11.Text = "No hay permiso de escritura para " + comboBox1.Text + ".";
                        Tip("No hay permiso de escritura para " + comboBox1.Text + ".", 1);
                    }
                    else if (Language == "Português")
                    {
                        textBox11.Text = "Sem permissão de escrita para " + comboBox1.Text + ".";
                        Tip("Sem permissão de escrita para " + comboBox1.Text, 1);
                    }
                    else if (Language == "Français")
                    {
                        textBox11.Text = "Pas de permission d'écriture pour " + comboBox1.Text + ".";
                        Tip("Pas de permission d'écriture pour " + comboBox1.Text + ".", 1);
                    }
                }
            }
            else
            {
                // This branch runs when toggleSwitch1 is unchecked. Nothing is written to the port
                // here.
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

        /// <summary>
        /// Starts a reproduce operation for the first selected row of dataGridView1, passing that
        /// row's Column2 and Column4 values along with the form's Reproduce_ settings. It requires
        /// a connection and FileZoom; with no selected row it does nothing and shows no message.
        /// </summary>
        private void button_WOC3_Click(object sender, EventArgs e)
        {
            if (toggleSwitch1.Checked == true)
            {
                // FileZoom must be true. button_WOC4 sets it to false, which leads to the no-data
                // tip.
                if (FileZoom == true)
                {
                    // Only SelectedRows[0] is used, even when several rows are selected.
                    if (dataGridView1.SelectedRows.Count > 0)
                    {
                        // Get the selected row
                        DataGridViewRow selectedRow = dataGridView1.SelectedRows[0];
                        // Get the value of the joined columns from the selected row
                        string name = selectedRow.Cells["Column2"].Value.ToString();
                        // name comes from Column2 and remark from Column4; both are turned into
                        // strings before either path runs.
                        string remark = selectedRow.Cells["Column4"].Value.ToString();

                        // On Lite_900 the operation runs through a Form6 dialog. Otherwise it runs
                        // directly through the two page objects with the receive path paused.
                        if (Lite_900 == true)
                        {
                            // A new Form6 is created on every click and kept in frm6. Setting
                            // Owner makes this form its owner.
                            frm6 = new Form6();
                            frm6.Owner = this;
                            // The data is handed over before ShowDialog, which blocks until the
                            // dialog closes. An OK result triggers nothing further here.
                            frm6.reproduce_data(Language, Brand, name, remark, Reproduce_Seed, Reproduce_Distributor, Reproduce_AdjuetSN, Reproduce_DISC);
                            if (frm6.ShowDialog() == DialogResult.OK)
                            {
                            }
                        }
                        else
                        {
                            // pauseEvent_Receive is reset before any page call touches the port
                            // and set again only after the input buffer is cleared.
                            pauseEvent_Receive.Reset();
                            // TriggerButton7Click is called before ReproduceCustomer, and both run
                            // while the receive path is paused.
                            HCD900Page.TriggerButton7Click();
                            ReproducePage.ReproduceCustomer(Brand, name, remark, Reproduce_Seed, Reproduce_Distributor, Reproduce_AdjuetSN, Reproduce_DISC);
                            // The 100 ms wait is followed by DiscardInBuffer. Bytes that arrive
                            // during this exchange are dropped before whatever waits on
                            // pauseEvent_Receive resumes.
                            Thread.Sleep(100);
                            comport.DiscardInBuffer();
                            pauseEvent_Receive.Set();
                        }
                    }
                }
                else
                {
                    // This branch runs when FileZoom is false. Only these three Language values
                    // get a tip here.
                    if (Language == "中文")
                        Tip("沒有資料。", 1);
                    else if (Language == "English")
                        Tip("No Data.", 1);
                    else if (Language == "Español")
                        Tip("Sin datos.", 1);
                }
            }
            else
            {
                // This branch runs when toggleSwitch1 is unchecked. As above, only three Language
                // values produce a tip.
                if (Language == "中文")
                    Tip("尚未連線。", 1);
                else if (Language == "English")
                    Tip("No connection.", 1);
                else if (Language == "Español")
                    Tip("Sin conexión.", 1);
            }
        }
        #region 按清除
        /// <summary>
        /// Clears the loaded state. Program and FileZoom become false, so the write and reproduce
        /// handlers report no data, and comboBox2 is deselected, so a write asks for a memory
        /// format.
        /// </summary>
        private void button_WOC4_Click(object sender, EventArgs e)
        {
            // The four flags are cleared before the grid and combo boxes are reset.
            OpenFile = false;
            DataChange = false;
            FileZoom = false;
            Program = false;
            // isClearing is set before the grid is cleared and the combo boxes are deselected, so
            // any handler raised by those changes already sees it as true. It is not reset in this
            // method.
            isClearing = true;
            dataGridView1.Rows.Clear();
            // Setting SelectedIndex to -1 deselects both combo boxes. A write then stops at the
            // comboBox2 check and prompts for a format.
            comboBox1.SelectedIndex = -1;
            comboBox2.SelectedIndex = -1;
        }
        #endregion
    }
}
