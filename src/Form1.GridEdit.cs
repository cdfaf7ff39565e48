/*
 * Handles every value change in dataGridView1. It keeps each row's derived columns in step and
 * copies edited serial and sync codes into two parallel memory images: EEData, an array of
 * two-character lowercase hex strings, and EEPROM, the matching byte array. After the isUpdating
 * guard, a first pass keys on the current cell's column to sync the status, sync-code and group
 * columns. A Brand-specific pass then normalizes the hex text in columns 1 and 3, fills their
 * decimal values in columns 2 and 4, splits the text into byte pairs at that brand's row offsets,
 * and rebuilds texts_final by joining a brand-sized prefix of EEData. When parsing fails, a
 * localized Tip is shown and the cell is put back from EEData, so EEData serves as the last good
 * copy. The handler uses the fields i, texts_tmp, texts_Serie and texts_Sinc as scratch, and it
 * writes cells of its own grid, which raises this event again for those cells.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;
using Keys = System.Windows.Forms.Keys;

namespace ZenvoRa
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Fires for user edits and for values set in code, including the writes this handler makes
        /// to its own cells. Those nested calls run normalization again on text that is already
        /// padded and uppercased, so the text stays as it is. e.RowIndex is -1 for header cells,
        /// and both passes below filter that case out.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // While isUpdating is true the whole body is skipped, so DataChange, EEData, EEPROM
            // and texts_final stay as they are. Cells filled while it is false are each mirrored
            // into the images as if typed.
            if (!isUpdating)
            {
                // Set on every change that is not suppressed, even one that later fails to parse
                // and is restored. It therefore marks that the grid was touched, not that the
                // images now differ.
                DataChange = true;
                // Copies the image joined by the previous change into text before this call
                // rebuilds texts_final below, so text stays one change behind. An empty
                // texts_final leaves text unchanged.
                if (texts_final != "")
                {
                    text = texts_final;
                }


                // The first pass keys on dataGridView1.CurrentCell, not on e.ColumnIndex. A nested
                // call raised by a write to another column of the current row therefore still acts
                // on the column the user is in. Any exception here, such as a null cell value or
                // non-decimal text in column 4, is swallowed, and the brand pass still runs.
                try
                {
                    // Needs both a current cell and a data row; without either, the status and
                    // group logic is skipped for this change.
                    if ((dataGridView1.CurrentCell != null) && (e.RowIndex > -1))
                    {
                        // Column 3 is the hex sync code, and column 4 holds its decimal value. The
                        // brand pass below fills column 4, and column 4 drives the status shown in
                        // column 5.
                        if (dataGridView1.CurrentCell.ColumnIndex == 3) //SYNC CODE
                        {
                            // Zero gives Off and any other value gives Active. Sync '0000' parses
                            // to 0 and shows Off, while '001F' is 31 and shows Active. int.Parse
                            // reads decimal text only, so this relies on column 4 holding the
                            // decimal form.
                            if (int.Parse(dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString()) == 0)
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[5].Value = "Off";

                            }
                            else
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[5].Value = "Active";
                            }

                        }
                        else if (dataGridView1.CurrentCell.ColumnIndex == 5)//STATUS
                        {
                            // Column 5 is read as a combo box cell. Choosing Off resets the sync
                            // code to '0000'; the nested change on column 3 then goes through the
                            // brand pass, which stores 0 in column 4 and zeros in the sync bytes.
                            // Any other choice leaves the sync code alone.
                            if ((((DataGridViewComboBoxCell)dataGridView1.Rows[e.RowIndex].Cells[5]).Value).ToString() == "Off")
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = "0000";
                            }
                        }
                        else if (dataGridView1.CurrentCell.ColumnIndex == 6)//SYNC GROUP
                        {
                            // Column 6 is compared against three exact strings. Each one sets the
                            // row colour, colours columns 5 and 6, and locks or unlocks the code
                            // columns. Any other text, including an empty string, leaves colours
                            // and read-only flags as they were.
                            if (dataGridView1.Rows[e.RowIndex].Cells[6].Value.ToString() == "Vendido")
                            {
                                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Crimson;
                                dataGridView1.Rows[e.RowIndex].Cells[5].Style.BackColor = Color.Crimson;
                                dataGridView1.Rows[e.RowIndex].Cells[6].Style.BackColor = Color.Crimson;
                                // The loop visits only i = 1 and i = 3, the serial and sync code
                                // columns. A Vendido row can no longer have its codes typed over,
                                // while its other cells keep their read-only state.
                                for (i = 1; i < 4; i += 2) dataGridView1.Rows[e.RowIndex].Cells[i].ReadOnly = true;
                            }
                            else if (dataGridView1.Rows[e.RowIndex].Cells[6].Value.ToString() == " ")
                            {
                                // The matched group value is a single space, not an empty string.
                                // This case paints the row white and greys columns 5 and 6.
                                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.White;
                                dataGridView1.Rows[e.RowIndex].Cells[5].Style.BackColor = Color.DimGray;
                                dataGridView1.Rows[e.RowIndex].Cells[6].Style.BackColor = Color.DimGray;
                                // Unlocks the same two columns, undoing the Vendido lock when the
                                // group is cleared.
                                for (i = 1; i < 4; i += 2) dataGridView1.Rows[e.RowIndex].Cells[i].ReadOnly = false;
                            }
                            else if (dataGridView1.Rows[e.RowIndex].Cells[6].Value.ToString() == "Disponible")
                            {
                                // Disponible paints the row and both status columns sea green and,
                                // like the blank case, makes columns 1 and 3 editable again.
                                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.SeaGreen;
                                dataGridView1.Rows[e.RowIndex].Cells[5].Style.BackColor = Color.SeaGreen;
                                dataGridView1.Rows[e.RowIndex].Cells[6].Style.BackColor = Color.SeaGreen;
                                for (i = 1; i < 4; i += 2) dataGridView1.Rows[e.RowIndex].Cells[i].ReadOnly = false;
                            }
                        }

                    }
                }
                catch (Exception) { }

                #region "Input Method":

                // The second pass mirrors the changed row into the images for the active Brand.
                // Each brand turns the grid row r into EEData and EEPROM indexes with its own base
                // and stride. A Brand matching none of the exact strings below changes no image
                // here.
                if (e.RowIndex > -1)
                {
                    #region "GO 500 433.92MHz":

                    // GO 500 stores the 5-digit serial over three entries at 96+3r..98+3r, with
                    // the high digits at the higher index. The 4-digit sync code sits at 1597+5r
                    // (high) and 1596+5r (low). texts_final covers 4096 entries.
                    if (Brand == "GO 500")
                    {
                        try
                        {
                            // Only the edited column is normalized in this branch. A change to any
                            // other column of the row still reaches the write-back below, which
                            // copies both code cells again.
                            if (e.ColumnIndex == 1)//CODIGO
                            {
                                // Spaces anywhere in the text are removed before the length test,
                                // so '1A 2' is handled as '1A2'.
                                texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", ""); //SERIE
                                // Longer text keeps its first five characters, so 'ABCDEF1'
                                // becomes 'ABCDE'. Shorter text is left-padded with zeros, so
                                // '1A2' becomes '001A2'. Text of exactly five characters leaves
                                // the cell untouched at this step.
                                if (texts_Serie.Length > 5) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 5);
                                else if (texts_Serie.Length < 5)
                                {
                                    texts_tmp = "";
                                    for (i = 0; i < (5 - texts_Serie.Length); i++) texts_tmp += "0";
                                    dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                                }
                                // Uppercasing gives the hex form shown in the grid. The copy
                                // stored in EEData is lowercased again below, so letter case never
                                // reaches the images.
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                                // Column 2 gets the decimal value: '001A2' is 0x1A2 = 418. The
                                // 0xfffff mask keeps 20 bits, which five hex digits never exceed,
                                // so the mask does not change the result. Text that is not hex
                                // throws FormatException and lands in the catch.
                                dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber) & 0xfffff;//SERIE   
                            }
                            else if (e.ColumnIndex == 3)//SYNC CODE
                            {
                                // The sync code goes through the same strip, truncate-or-pad and
                                // uppercase steps with width 4, so '1f' becomes '001F' and column
                                // 4 receives 31.
                                texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                                if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                                else if (texts_Sinc.Length < 4)
                                {
                                    texts_tmp = "";
                                    for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                    dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                                }
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                                dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                            }
                        }
                        catch (Exception)
                        {
                            // A tip appears only for the three Language values checked here. With
                            // any other value, the restore below still happens, but without a
                            // message.
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // Rebuilds the serial from EEData: the second character of the highest
                            // entry, then the middle entry, then the lowest. For row 2,
                            // EEData[104]='a1', [103]='23' and [102]='45' give '12345'. A sync
                            // edit is restored from entry 1607 followed by 1606.
                            if (e.ColumnIndex == 1) dataGridView1.Rows[e.RowIndex].Cells[1].Value = EEData[98 + e.RowIndex * 3].Substring(1, 1) + EEData[97 + e.RowIndex * 3] + EEData[96 + e.RowIndex * 3];
                            else if (e.ColumnIndex == 3) dataGridView1.Rows[e.RowIndex].Cells[3].Value = EEData[1597 + e.RowIndex * 5] + EEData[1596 + e.RowIndex * 5];
                        }

                        // Write-back runs after both success and restore, copying whatever the two
                        // code cells hold into EEData and EEPROM. An exception, such as calling
                        // Substring on a null or too-short cell text, stops the copy at that
                        // point. Writes made before it stay in place.
                        try
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // The highest serial entry shares its byte. Its first character, the
                            // high nibble, is kept, and only the low nibble takes the first serial
                            // digit. With EEData[98+3r]='a0' and serial '12345', the entry becomes
                            // 'a1', and '23' and '45' go to the next two lower indexes.
                            EEData[98 + e.RowIndex * 3] = EEData[98 + e.RowIndex * 3].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                            EEData[97 + e.RowIndex * 3] = texts_tmp.Substring(1, 2).ToLower();
                            EEData[96 + e.RowIndex * 3] = texts_tmp.Substring(3, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            // Sync text '001F' splits into '00' at 1597+5r and '1f' at 1596+5r,
                            // putting the high byte at the higher index as the serial does.
                            EEData[1597 + e.RowIndex * 5] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[1596 + e.RowIndex * 5] = texts_tmp.Substring(2, 2).ToLower();

                            // Each EEPROM byte is parsed from the EEData pair just written, so
                            // both images agree: 'a1' becomes 0xA1. Substring(0, 2) expects every
                            // entry to be at least two characters long.
                            EEPROM[98 + e.RowIndex * 3] = Convert.ToByte(EEData[98 + e.RowIndex * 3].Substring(0, 2), 16);
                            EEPROM[97 + e.RowIndex * 3] = Convert.ToByte(EEData[97 + e.RowIndex * 3].Substring(0, 2), 16);//SERIAL CODE
                            EEPROM[96 + e.RowIndex * 3] = Convert.ToByte(EEData[96 + e.RowIndex * 3].Substring(0, 2), 16);

                            EEPROM[1597 + e.RowIndex * 5] = Convert.ToByte(EEData[1597 + e.RowIndex * 5].Substring(0, 2), 16);//SYNC CODE
                            EEPROM[1596 + e.RowIndex * 5] = Convert.ToByte(EEData[1596 + e.RowIndex * 5].Substring(0, 2), 16);
                        }
                        catch (Exception) { }

                        // Joins the first 4096 entries in index order. Starting from null works
                        // because concatenating null with a string yields that string. With
                        // two-character entries, the result is 8192 characters long.
                        texts_final = null;
                        for (i = 0; i < 4096; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "SRT 255 433.92MHz":

                    else if (Brand == "SRT 255")
                    {
                        // SRT 255 stores the 7-digit serial over four entries at 4+4r..7+4r in
                        // reading order, with the first digit in the low nibble of 4+4r. The sync
                        // code sits at 1030+4r (high) and 1031+4r (low). texts_final covers 2048
                        // entries.
                        try
                        {
                            if (e.ColumnIndex == 1)//CODIGO
                            {
                                // Uses the same strip, truncate-or-pad and uppercase steps as GO
                                // 500, but with a width of 7: 'abc' becomes '0000ABC'.
                                texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", ""); //SERIE
                                if (texts_Serie.Length > 7) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 7);
                                else if (texts_Serie.Length < 7)
                                {
                                    texts_tmp = "";
                                    for (i = 0; i < (7 - texts_Serie.Length); i++) texts_tmp += "0";
                                    dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                                }
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                                // The 0x1fffff mask keeps 21 bits, so the first digit is dropped
                                // entirely and the second keeps only its lowest bit. 'FFFFFFF'
                                // gives 0x1FFFFF = 2097151, '1000000' gives 0, and '0300000' gives
                                // 0x100000 = 1048576.
                                dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber) & 0x1fffff;//SERIE   
                            }
                            else if (e.ColumnIndex == 3)//SYNC CODE
                            {
                                texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                                if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                                else if (texts_Sinc.Length < 4)
                                {
                                    texts_tmp = "";
                                    for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                    dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                                }
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                                dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                            }
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // The restore reads the low-nibble character of 4+4r and the three
                            // full entries after it. For row 1 those are entries 8..11, so 'b1',
                            // '23', '45' and '67' give '1234567'. The sync code comes back from
                            // entries 1034 and 1035.
                            if (e.ColumnIndex == 1) dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[4 + e.RowIndex * 4].Substring(1, 1) + EEData[5 + e.RowIndex * 4] + EEData[6 + e.RowIndex * 4] + EEData[7 + e.RowIndex * 4]);
                            else if (e.ColumnIndex == 3) dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[1030 + e.RowIndex * 4] + EEData[1031 + e.RowIndex * 4]);
                        }

                        try
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // Only the low nibble of 4+4r is replaced. The remaining six digits
                            // fill 5+4r..7+4r two at a time in reading order, so '1234567' stores
                            // '?1', '23', '45' and '67', where ? is the kept high nibble.
                            EEData[4 + e.RowIndex * 4] = EEData[4 + e.RowIndex * 4].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                            EEData[5 + e.RowIndex * 4] = texts_tmp.Substring(1, 2).ToLower();
                            EEData[6 + e.RowIndex * 4] = texts_tmp.Substring(3, 2).ToLower();
                            EEData[7 + e.RowIndex * 4] = texts_tmp.Substring(5, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            // The sync slots step by 4 entries like the serial, but only the first
                            // two entries of each slot are written here.
                            EEData[1030 + e.RowIndex * 4] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[1031 + e.RowIndex * 4] = texts_tmp.Substring(2, 2).ToLower();

                            // Here each whole EEData entry is parsed without Substring.
                            // Convert.ToByte with base 16 throws on text that does not fit a byte,
                            // and that ends the block.
                            EEPROM[4 + e.RowIndex * 4] = Convert.ToByte(EEData[4 + e.RowIndex * 4], 16);
                            EEPROM[5 + e.RowIndex * 4] = Convert.ToByte(EEData[5 + e.RowIndex * 4], 16);//SERIAL CODE
                            EEPROM[6 + e.RowIndex * 4] = Convert.ToByte(EEData[6 + e.RowIndex * 4], 16);
                            EEPROM[7 + e.RowIndex * 4] = Convert.ToByte(EEData[7 + e.RowIndex * 4], 16);

                            EEPROM[1030 + e.RowIndex * 4] = Convert.ToByte(EEData[1030 + e.RowIndex * 4], 16);//SYNC CODE
                            EEPROM[1031 + e.RowIndex * 4] = Convert.ToByte(EEData[1031 + e.RowIndex * 4], 16);
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Joins 2048 entries, which reaches past the sync area that starts at
                        // 1030.
                        for (i = 0; i < 2048; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "SRT 1000 433.92MHz":

                    else if (Brand == "SRT 1000")
                    {
                        // SRT 1000 repeats the SRT 255 steps, widths, 21-bit serial mask and
                        // EEData offsets exactly. Only the number of joined entries differs.
                        try
                        {
                            if (e.ColumnIndex == 1)//CODIGO
                            {
                                texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", ""); //SERIE
                                if (texts_Serie.Length > 7) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 7);
                                else if (texts_Serie.Length < 7)
                                {
                                    texts_tmp = "";
                                    for (i = 0; i < (7 - texts_Serie.Length); i++) texts_tmp += "0";
                                    dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                                }
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                                // Same 21-bit mask as SRT 255: '0ABCDEF' is 0xABCDEF, and masking
                                // gives 0x0BCDEF = 773615.
                                dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber) & 0x1fffff;//SERIE   
                            }
                            else if (e.ColumnIndex == 3)//SYNC CODE
                            {
                                texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                                if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                                else if (texts_Sinc.Length < 4)
                                {
                                    texts_tmp = "";
                                    for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                    dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                                }
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                                dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                            }
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // Restore comes from the same indexes as SRT 255: the low nibble of
                            // 4+4r plus 5+4r..7+4r, and sync from 1030+4r and 1031+4r.
                            if (e.ColumnIndex == 1) dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[4 + e.RowIndex * 4].Substring(1, 1) + EEData[5 + e.RowIndex * 4] + EEData[6 + e.RowIndex * 4] + EEData[7 + e.RowIndex * 4]);
                            else if (e.ColumnIndex == 3) dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[1030 + e.RowIndex * 4] + EEData[1031 + e.RowIndex * 4]);
                        }

                        try
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // The high nibble of 4+4r is kept, as in SRT 255, so whatever shares
                            // that byte survives a serial edit.
                            EEData[4 + e.RowIndex * 4] = EEData[4 + e.RowIndex * 4].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                            EEData[5 + e.RowIndex * 4] = texts_tmp.Substring(1, 2).ToLower();
                            EEData[6 + e.RowIndex * 4] = texts_tmp.Substring(3, 2).ToLower();
                            EEData[7 + e.RowIndex * 4] = texts_tmp.Substring(5, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            EEData[1030 + e.RowIndex * 4] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[1031 + e.RowIndex * 4] = texts_tmp.Substring(2, 2).ToLower();

                            EEPROM[4 + e.RowIndex * 4] = Convert.ToByte(EEData[4 + e.RowIndex * 4], 16);
                            EEPROM[5 + e.RowIndex * 4] = Convert.ToByte(EEData[5 + e.RowIndex * 4], 16);//SERIAL CODE
                            EEPROM[6 + e.RowIndex * 4] = Convert.ToByte(EEData[6 + e.RowIndex * 4], 16);
                            EEPROM[7 + e.RowIndex * 4] = Convert.ToByte(EEData[7 + e.RowIndex * 4], 16);

                            EEPROM[1030 + e.RowIndex * 4] = Convert.ToByte(EEData[1030 + e.RowIndex * 4], 16);//SYNC CODE
                            EEPROM[1031 + e.RowIndex * 4] = Convert.ToByte(EEData[1031 + e.RowIndex * 4], 16);
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Joins 8192 entries, four times the SRT 255 count.
                        for (i = 0; i < 8192; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "NICE-BM 250":

                    else if (Brand == "NICE-BM 250")
                    {
                        // NICE-BM 250 normalizes both code columns on every change in the row, not
                        // only the edited one. The serial has 8 hex digits and the sync code 4.
                        // Each row owns 8 entries from 8+8r: four serial bytes in reading order,
                        // then two sync bytes.
                        try
                        {
                            // Because both cells are read and parsed together, a bad value in
                            // either one sends the whole change to the catch.
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 8) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 8);
                            else if (texts_Serie.Length < 8)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (8 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                            // Eight hex digits fill all 32 bits, which uint.Parse holds without a
                            // mask: '1234ABCD' gives 305441741 in column 2.
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber);//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            // A parse failure in either column restores both cells from EEData,
                            // including the one the user did not touch.
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // For row 1 the serial comes back from entries 16..19 and the sync
                            // code from 20 and 21. Each entry is taken whole because no byte is
                            // shared here.
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[8 + e.RowIndex * 8] + EEData[9 + e.RowIndex * 8] + EEData[10 + e.RowIndex * 8] + EEData[11 + e.RowIndex * 8]);
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[12 + e.RowIndex * 8] + EEData[13 + e.RowIndex * 8]);
                        }

                        try
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // All four serial bytes and both sync bytes are replaced outright.
                            // Nothing from the previous entries is kept, unlike the shared-nibble
                            // layouts.
                            EEData[8 + e.RowIndex * 8] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[9 + e.RowIndex * 8] = texts_tmp.Substring(2, 2).ToLower();
                            EEData[10 + e.RowIndex * 8] = texts_tmp.Substring(4, 2).ToLower();
                            EEData[11 + e.RowIndex * 8] = texts_tmp.Substring(6, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            EEData[12 + e.RowIndex * 8] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[13 + e.RowIndex * 8] = texts_tmp.Substring(2, 2).ToLower();

                            EEPROM[8 + e.RowIndex * 8] = Convert.ToByte(EEData[8 + e.RowIndex * 8].Substring(0, 2), 16);
                            EEPROM[9 + e.RowIndex * 8] = Convert.ToByte(EEData[9 + e.RowIndex * 8].Substring(0, 2), 16);//SERIAL CODE
                            EEPROM[10 + e.RowIndex * 8] = Convert.ToByte(EEData[10 + e.RowIndex * 8].Substring(0, 2), 16);
                            EEPROM[11 + e.RowIndex * 8] = Convert.ToByte(EEData[11 + e.RowIndex * 8].Substring(0, 2), 16);

                            EEPROM[12 + e.RowIndex * 8] = Convert.ToByte(EEData[12 + e.RowIndex * 8].Substring(0, 2), 16);//SYNC CODE
                            EEPROM[13 + e.RowIndex * 8] = Convert.ToByte(EEData[13 + e.RowIndex * 8].Substring(0, 2), 16);
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Only 512 entries are joined, the smallest image of any brand handled
                        // here.
                        for (i = 0; i < 512; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "ERREKA_250 K0":

                    else if (Brand == "ERREKA 250")
                    {
                        // ERREKA 250 normalizes both columns like NICE-BM 250. The 7-digit serial
                        // is split across two areas 512 entries apart: a shared nibble at 2+2r
                        // with the full entry 3+2r, then 514+2r and 515+2r. The sync code sits at
                        // 1026+2r and 1027+2r, so row 0 uses entries 2, 3, 514, 515, 1026 and
                        // 1027.
                        try
                        {
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 7) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 7);
                            else if (texts_Serie.Length < 7)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (7 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                            // No mask is applied, so all 28 bits of the 7 digits reach column 2:
                            // '0ABCDEF' gives 11259375.
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber);//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // The restore joins the low-nibble character of 2+2r with entries
                            // 3+2r, 514+2r and 515+2r, giving 7 characters. The sync code comes
                            // from 1026+2r then 1027+2r.
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[2 + e.RowIndex * 2].Substring(1, 1) + EEData[3 + e.RowIndex * 2] + EEData[514 + e.RowIndex * 2] + EEData[515 + e.RowIndex * 2]);
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[1026 + e.RowIndex * 2] + EEData[1027 + e.RowIndex * 2]);
                        }

                        try
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // The first character of 2+2r is kept, and only its low nibble takes
                            // the leading serial digit. The other six digits go two each to 3+2r,
                            // 514+2r and 515+2r.
                            EEData[2 + e.RowIndex * 2] = EEData[2 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                            EEData[3 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                            EEData[514 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();
                            EEData[515 + e.RowIndex * 2] = texts_tmp.Substring(5, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            EEData[1026 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[1027 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                            EEPROM[2 + e.RowIndex * 2] = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(0, 2), 16);
                            EEPROM[3 + e.RowIndex * 2] = Convert.ToByte(EEData[3 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                            EEPROM[514 + e.RowIndex * 2] = Convert.ToByte(EEData[514 + e.RowIndex * 2].Substring(0, 2), 16);
                            EEPROM[515 + e.RowIndex * 2] = Convert.ToByte(EEData[515 + e.RowIndex * 2].Substring(0, 2), 16);

                            EEPROM[1026 + e.RowIndex * 2] = Convert.ToByte(EEData[1026 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                            EEPROM[1027 + e.RowIndex * 2] = Convert.ToByte(EEData[1027 + e.RowIndex * 2].Substring(0, 2), 16);
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Joins 2048 entries, which covers the sync area starting at 1026.
                        for (i = 0; i < 2048; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "ERREKA_500 K1":

                    else if (Brand == "ERREKA 500")
                    {
                        // ERREKA 500 uses the ERREKA 250 layout for rows 0..249 and a second bank
                        // for rows from 250 on. The second bank's indexes are the first bank's
                        // shifted by 2048, with the row count restarting: row 250 maps to 1550+500
                        // = 2050 = 2+2048, and likewise to 2562 and 3074 for the other areas.
                        try
                        {
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 7) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 7);
                            else if (texts_Serie.Length < 7)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (7 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber);//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // The restore reads from the bank that matches the row; rows 250 and
                            // above use the bases 1550, 2062 and 2574.
                            if (e.RowIndex < 250)
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[2 + e.RowIndex * 2].Substring(1, 1) + EEData[3 + e.RowIndex * 2] + EEData[514 + e.RowIndex * 2] + EEData[515 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[1026 + e.RowIndex * 2] + EEData[1027 + e.RowIndex * 2]);
                            }
                            else
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[1550 + e.RowIndex * 2].Substring(1, 1) + EEData[1551 + e.RowIndex * 2] + EEData[2062 + e.RowIndex * 2] + EEData[2063 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[2574 + e.RowIndex * 2] + EEData[2575 + e.RowIndex * 2]);
                            }
                        }

                        try
                        {
                            // The write-back picks its bank with the same 250 threshold as the
                            // restore. Keep the two in step, or a restored value would be written
                            // to different entries than it was read from.
                            if (e.RowIndex < 250)
                            {
                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                                EEData[2 + e.RowIndex * 2] = EEData[2 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                                EEData[3 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                                EEData[514 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();
                                EEData[515 + e.RowIndex * 2] = texts_tmp.Substring(5, 2).ToLower();

                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                                EEData[1026 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                                EEData[1027 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                                EEPROM[2 + e.RowIndex * 2] = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[3 + e.RowIndex * 2] = Convert.ToByte(EEData[3 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                                EEPROM[514 + e.RowIndex * 2] = Convert.ToByte(EEData[514 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[515 + e.RowIndex * 2] = Convert.ToByte(EEData[515 + e.RowIndex * 2].Substring(0, 2), 16);

                                EEPROM[1026 + e.RowIndex * 2] = Convert.ToByte(EEData[1026 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                                EEPROM[1027 + e.RowIndex * 2] = Convert.ToByte(EEData[1027 + e.RowIndex * 2].Substring(0, 2), 16);
                            }
                            else
                            {
                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                                // For row 251 these indexes resolve to 2052, 2053, 2564 and 2565,
                                // and the sync code to 3076 and 3077.
                                EEData[1550 + e.RowIndex * 2] = EEData[1550 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                                EEData[1551 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                                EEData[2062 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();
                                EEData[2063 + e.RowIndex * 2] = texts_tmp.Substring(5, 2).ToLower();

                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                                EEData[2574 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                                EEData[2575 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                                EEPROM[1550 + e.RowIndex * 2] = Convert.ToByte(EEData[1550 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[1551 + e.RowIndex * 2] = Convert.ToByte(EEData[1551 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                                EEPROM[2062 + e.RowIndex * 2] = Convert.ToByte(EEData[2062 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[2063 + e.RowIndex * 2] = Convert.ToByte(EEData[2063 + e.RowIndex * 2].Substring(0, 2), 16);

                                EEPROM[2574 + e.RowIndex * 2] = Convert.ToByte(EEData[2574 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                                EEPROM[2575 + e.RowIndex * 2] = Convert.ToByte(EEData[2575 + e.RowIndex * 2].Substring(0, 2), 16);
                            }
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Joins 4096 entries, covering both banks up to the second sync area near
                        // 3074.
                        for (i = 0; i < 4096; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "ERREKA_1000 K2":

                    else if (Brand == "ERREKA 1000")
                    {
                        // ERREKA 1000 repeats the ERREKA 500 steps and both banks. Rows from 500
                        // on match neither bank test, so for them the catch only shows the tip and
                        // the write-back writes nothing. texts_final is still rebuilt.
                        try
                        {
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 7) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 7);
                            else if (texts_Serie.Length < 7)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (7 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, System.Globalization.NumberStyles.HexNumber);//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // Same 250 split as ERREKA 500, with an explicit upper bound of 500 on
                            // the second bank.
                            if (e.RowIndex < 250)
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[2 + e.RowIndex * 2].Substring(1, 1) + EEData[3 + e.RowIndex * 2] + EEData[514 + e.RowIndex * 2] + EEData[515 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[1026 + e.RowIndex * 2] + EEData[1027 + e.RowIndex * 2]);
                            }
                            else if ((e.RowIndex >= 250) && (e.RowIndex < 500))
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[1550 + e.RowIndex * 2].Substring(1, 1) + EEData[1551 + e.RowIndex * 2] + EEData[2062 + e.RowIndex * 2] + EEData[2063 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[2574 + e.RowIndex * 2] + EEData[2575 + e.RowIndex * 2]);
                            }
                        }

                        try
                        {
                            // Below 250 the first bank is written, and rows 250..499 go to the
                            // second bank at +2048.
                            if (e.RowIndex < 250)
                            {
                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                                EEData[2 + e.RowIndex * 2] = EEData[2 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                                EEData[3 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                                EEData[514 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();
                                EEData[515 + e.RowIndex * 2] = texts_tmp.Substring(5, 2).ToLower();

                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                                EEData[1026 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                                EEData[1027 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                                EEPROM[2 + e.RowIndex * 2] = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[3 + e.RowIndex * 2] = Convert.ToByte(EEData[3 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                                EEPROM[514 + e.RowIndex * 2] = Convert.ToByte(EEData[514 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[515 + e.RowIndex * 2] = Convert.ToByte(EEData[515 + e.RowIndex * 2].Substring(0, 2), 16);

                                EEPROM[1026 + e.RowIndex * 2] = Convert.ToByte(EEData[1026 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                                EEPROM[1027 + e.RowIndex * 2] = Convert.ToByte(EEData[1027 + e.RowIndex * 2].Substring(0, 2), 16);
                            }
                            else if ((e.RowIndex >= 250) && (e.RowIndex < 500))
                            {
                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                                EEData[1550 + e.RowIndex * 2] = EEData[1550 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                                EEData[1551 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                                EEData[2062 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();
                                EEData[2063 + e.RowIndex * 2] = texts_tmp.Substring(5, 2).ToLower();

                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                                EEData[2574 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                                EEData[2575 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                                EEPROM[1550 + e.RowIndex * 2] = Convert.ToByte(EEData[1550 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[1551 + e.RowIndex * 2] = Convert.ToByte(EEData[1551 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                                EEPROM[2062 + e.RowIndex * 2] = Convert.ToByte(EEData[2062 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[2063 + e.RowIndex * 2] = Convert.ToByte(EEData[2063 + e.RowIndex * 2].Substring(0, 2), 16);

                                EEPROM[2574 + e.RowIndex * 2] = Convert.ToByte(EEData[2574 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                                EEPROM[2575 + e.RowIndex * 2] = Convert.ToByte(EEData[2575 + e.RowIndex * 2].Substring(0, 2), 16);
                            }
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Joins 4096 entries, the same span as ERREKA 500.
                        for (i = 0; i < 4096; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "CLEMSA_MUT_400":

                    else if (Brand == "CLEMSA-MUT 400")
                    {
                        // CLEMSA-MUT 400 stores the 6-digit serial in three whole entries at
                        // 10+5r..12+5r, in descending order. The sync code sits at 14+5r (high)
                        // and 13+5r (low). Each row takes 5 entries, so row 0 spans 10..14 and row
                        // 1 spans 15..19.
                        try
                        {
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 6) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 6);
                            else if (texts_Serie.Length < 6)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (6 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();

                            // The 0xffffff mask keeps 24 bits, which six digits never exceed. The
                            // value is then adjusted according to its top byte, (se >> 16) & 0xff.
                            int se = Convert.ToInt32((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, 16) & 0xffffff;
                            // A top byte of exactly 0x60 or 0x70 adds 0x200000, so '600001'
                            // becomes 0x800001 = 8388609. A top byte of 0x80 or more subtracts
                            // 0x800000, so '812345' becomes 0x012345 = 74565. Anything else, as in
                            // '123456' or '612345', passes through unchanged.
                            if ((((se >> 16) & 0xff) == 0x60) || (((se >> 16) & 0xff) == 0x70)) se += 0x200000;
                            else if (((se >> 16) & 0xff) >= 0x80) se -= 0x800000;
                            // Column 2 gets this adjusted int rather than the plain hex value, so
                            // it can differ from the digits shown in column 1.
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = se;//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // The restore joins entries 12+5r, 11+5r and 10+5r from high to low,
                            // then the sync code from 14+5r and 13+5r. The column 2 adjustment
                            // never touches column 1, so the raw hex is what gets restored.
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = (EEData[12 + e.RowIndex * 5] + EEData[11 + e.RowIndex * 5] + EEData[10 + e.RowIndex * 5]);
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[14 + e.RowIndex * 5] + EEData[13 + e.RowIndex * 5]);
                        }

                        try
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // The first two digits go to the highest entry, so '123456' stores
                            // '12' at 12+5r, '34' at 11+5r and '56' at 10+5r.
                            EEData[12 + e.RowIndex * 5] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[11 + e.RowIndex * 5] = texts_tmp.Substring(2, 2).ToLower();
                            EEData[10 + e.RowIndex * 5] = texts_tmp.Substring(4, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            EEData[14 + e.RowIndex * 5] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[13 + e.RowIndex * 5] = texts_tmp.Substring(2, 2).ToLower();

                            EEPROM[12 + e.RowIndex * 5] = Convert.ToByte(EEData[12 + e.RowIndex * 5].Substring(0, 2), 16);
                            EEPROM[11 + e.RowIndex * 5] = Convert.ToByte(EEData[11 + e.RowIndex * 5].Substring(0, 2), 16);//SERIAL CODE
                            EEPROM[10 + e.RowIndex * 5] = Convert.ToByte(EEData[10 + e.RowIndex * 5].Substring(0, 2), 16);

                            EEPROM[14 + e.RowIndex * 5] = Convert.ToByte(EEData[14 + e.RowIndex * 5].Substring(0, 2), 16);//SYNC CODE
                            EEPROM[13 + e.RowIndex * 5] = Convert.ToByte(EEData[13 + e.RowIndex * 5].Substring(0, 2), 16);
                        }
                        catch (Exception) { }

                        texts_final = null;
                        // Joins 2048 entries.
                        for (i = 0; i < 2048; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "NEO_JCM_126":

                    else if ((Brand == "NEO-JCM TM 126") || (Brand == "NEO-JCM TM 2G 126"))
                    {
                        // NEO-JCM TM 126 and TM 2G 126 share one layout. The 5-digit serial is a
                        // shared nibble at 2+2r plus the full entries 3+2r and 130+2r, and the
                        // sync code sits at 258+2r and 259+2r. Rows from 63 on move to a second
                        // bank 512 entries further on.
                        try
                        {
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 5) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 5);
                            else if (texts_Serie.Length < 5)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (5 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();

                            // After the 20-bit mask, (ss >> 16) & 0xff is just the first hex
                            // digit, 0..F. First digits 6 and 7 add 0x20000, and first digits 8..F
                            // subtract 0x80000.
                            int ss = Convert.ToInt32((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, 16) & 0xfffff;
                            if ((((ss >> 16) & 0xff) == 0x06) || (((ss >> 16) & 0xff) == 0x07)) ss += 0x20000; else if (((ss >> 16) & 0xff) >= 0x08) ss -= 0x80000;
                            // The two low bytes are then swapped while the upper part is kept.
                            // '61234' becomes 0x81234 after the addition and 0x83412 = 537618
                            // after the swap. 'A1234' becomes 0x21234 after the subtraction and
                            // 0x23412 = 144402 after the swap.
                            ss = (int)((ss & 0xFFFF0000) + ((ss & 0xff) << 8) + ((ss >> 8) & 0xff));
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = ss;//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // The bank is chosen by row: rows 0..62 use the first bank, and later
                            // rows use the second.
                            if (e.RowIndex < 63)
                            {
                                // The restore keeps only the lowest 3 bits of the shared nibble,
                                // so the first serial digit comes back as 0..7. A stored 'ab'
                                // yields 'b' = 11, which masks to 3.
                                ee_tmp = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(1, 1), 16);  //SERIAL CODE
                                ee_tmp &= 0x7;
                                // ToString("X1") prints that digit as one uppercase hex character.
                                // The two full entries follow it, giving 5 characters.
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (ee_tmp.ToString("X1") + EEData[3 + e.RowIndex * 2] + EEData[130 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[258 + e.RowIndex * 2] + EEData[259 + e.RowIndex * 2]);
                            }
                            else
                            {
                                // In the second bank, row 63 resolves to entries 514, 515 and 642,
                                // which are the first bank's 2, 3 and 130 plus 512. Its sync code
                                // comes from 770 and 771.
                                ee_tmp = Convert.ToByte(EEData[388 + e.RowIndex * 2].Substring(1, 1), 16);  //SERIAL CODE
                                ee_tmp &= 0x7;
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value =(ee_tmp.ToString("X1") + EEData[389 + e.RowIndex * 2] + EEData[516 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[644 + e.RowIndex * 2] + EEData[645 + e.RowIndex * 2]);

                            }
                        }

                        // The write-back uses the same 63 threshold as the restore. It writes the
                        // first serial digit into the low nibble in full, without the 3-bit mask
                        // the restore applies.
                        if (e.RowIndex < 63)
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // The high nibble of 2+2r is kept, and the other four digits fill 3+2r
                            // and 130+2r two at a time.
                            EEData[2 + e.RowIndex * 2] = EEData[2 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                            EEData[3 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                            EEData[130 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            EEData[258 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[259 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                            EEPROM[2 + e.RowIndex * 2] = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(0, 2), 16);
                            EEPROM[3 + e.RowIndex * 2] = Convert.ToByte(EEData[3 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                            EEPROM[130 + e.RowIndex * 2] = Convert.ToByte(EEData[130 + e.RowIndex * 2].Substring(0, 2), 16);
                            EEPROM[258 + e.RowIndex * 2] = Convert.ToByte(EEData[258 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                            EEPROM[259 + e.RowIndex * 2] = Convert.ToByte(EEData[259 + e.RowIndex * 2].Substring(0, 2), 16);
                        }
                        else
                        {
                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                            // Same shared-nibble write as the first bank, at the indexes shifted
                            // by 512.
                            EEData[388 + e.RowIndex * 2] = EEData[388 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                            EEData[389 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                            EEData[516 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();

                            texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                            EEData[644 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                            EEData[645 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                            EEPROM[388 + e.RowIndex * 2] = Convert.ToByte(EEData[388 + e.RowIndex * 2].Substring(0, 2), 16);
                            EEPROM[389 + e.RowIndex * 2] = Convert.ToByte(EEData[389 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                            EEPROM[516 + e.RowIndex * 2] = Convert.ToByte(EEData[516 + e.RowIndex * 2].Substring(0, 2), 16);

                            EEPROM[644 + e.RowIndex * 2] = Convert.ToByte(EEData[644 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                            EEPROM[645 + e.RowIndex * 2] = Convert.ToByte(EEData[645 + e.RowIndex * 2].Substring(0, 2), 16);
                        }
                        texts_final = null;
                        // Joins 1024 entries, which covers the second bank's sync area at 770 and
                        // above.
                        for (i = 0; i < 1024; i++) texts_final += EEData[i];
                    }

                    #endregion

                    #region "NEO_JCM_500":

                    else if ((Brand == "NEO-JCM TM 500") || (Brand == "NEO-JCM TM 2G 500"))
                    {
                        // NEO-JCM TM 500 and TM 2G 500 use the same normalization and serial
                        // adjustment as the 126 variants, but a wider layout. The first bank uses
                        // 2+2r, 3+2r and 514+2r, with the sync code at 1026+2r and 1027+2r. From
                        // row 254 on, a second bank shifted by 2048 takes over, so row 254 maps to
                        // 2050, 2051, 2562 and 3074.
                        try
                        {
                            texts_Serie = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).Replace(" ", "");
                            texts_Sinc = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).Replace(" ", "");
                            if (texts_Serie.Length > 5) dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_Serie.Substring(0, 5);
                            else if (texts_Serie.Length < 5)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (5 - texts_Serie.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = texts_tmp + texts_Serie;
                            }
                            if (texts_Sinc.Length > 4) dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_Sinc.Substring(0, 4);
                            else if (texts_Sinc.Length < 4)
                            {
                                texts_tmp = "";
                                for (i = 0; i < (4 - texts_Sinc.Length); i++) texts_tmp += "0";
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = texts_tmp + texts_Sinc;
                            }
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value).ToUpper();
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = ((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value).ToUpper();

                            // Same 20-bit mask and first-digit test as the 126 branch.
                            int ti = Convert.ToInt32((string)dataGridView1.Rows[e.RowIndex].Cells[1].Value, 16) & 0xfffff;
                            if ((((ti >> 16) & 0xff) == 0x06) || (((ti >> 16) & 0xff) == 0x07)) ti += 0x20000; else if (((ti >> 16) & 0xff) >= 0x08) ti -= 0x80000;
                            // Same low-byte swap: '7ABCD' becomes 0x9ABCD after adding 0x20000,
                            // then 0x9CDAB = 642475 after the swap.
                            ti =(int)((ti & 0xFFFF0000) + ((ti & 0xff) << 8) + ((ti >> 8) & 0xff));
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = ti;//SERIE   
                            dataGridView1.Rows[e.RowIndex].Cells[4].Value = uint.Parse((string)dataGridView1.Rows[e.RowIndex].Cells[3].Value, System.Globalization.NumberStyles.HexNumber);    //SYNC CODE                     
                        }
                        catch (Exception)
                        {
                            if (Language == "中文") Tip("輸入有誤。", 2);
                            else if (Language == "English") Tip("Input Error.", 2);
                            else if (Language == "Español") Tip("Error de entrada.", 2);
                            // The 254 threshold picks the bank. The shared nibble is masked to 3
                            // bits on restore, as in the 126 branch.
                            if (e.RowIndex < 254)
                            {
                                ee_tmp = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(1, 1), 16);  //SERIAL CODE
                                ee_tmp &= 0x7;
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (ee_tmp.ToString("X1") + EEData[3 + e.RowIndex * 2] + EEData[514 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[1026 + e.RowIndex * 2] + EEData[1027 + e.RowIndex * 2]);
                            }
                            else
                            {
                                // For row 254 the restore reads entries 2050, 2051 and 2562, and
                                // the sync code from 3074 and 3075.
                                ee_tmp = Convert.ToByte(EEData[1542 + e.RowIndex * 2].Substring(1, 1), 16);  //SERIAL CODE
                                ee_tmp &= 0x7;
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = (ee_tmp.ToString("X1") + EEData[1543 + e.RowIndex * 2] + EEData[2054 + e.RowIndex * 2]);
                                dataGridView1.Rows[e.RowIndex].Cells[3].Value = (EEData[2566 + e.RowIndex * 2] + EEData[2567 + e.RowIndex * 2]);

                            }
                        }

                        try
                        {
                            // The write-back uses the same 254 threshold as the restore, so both
                            // work on the same entries.
                            if (e.RowIndex < 254)
                            {
                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                                EEData[2 + e.RowIndex * 2] = EEData[2 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                                EEData[3 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                                EEData[514 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();

                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                                EEData[1026 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                                EEData[1027 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                                EEPROM[2 + e.RowIndex * 2] = Convert.ToByte(EEData[2 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[3 + e.RowIndex * 2] = Convert.ToByte(EEData[3 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                                EEPROM[514 + e.RowIndex * 2] = Convert.ToByte(EEData[514 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[1026 + e.RowIndex * 2] = Convert.ToByte(EEData[1026 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                                EEPROM[1027 + e.RowIndex * 2] = Convert.ToByte(EEData[1027 + e.RowIndex * 2].Substring(0, 2), 16);
                            }
                            else
                            {
                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;  //SERIAL CODE
                                // Keeps the high nibble of 1542+2r and writes the remaining digits
                                // to 1543+2r and 2054+2r.
                                EEData[1542 + e.RowIndex * 2] = EEData[1542 + e.RowIndex * 2].Substring(0, 1).ToLower() + texts_tmp.Substring(0, 1).ToLower();
                                EEData[1543 + e.RowIndex * 2] = texts_tmp.Substring(1, 2).ToLower();
                                EEData[2054 + e.RowIndex * 2] = texts_tmp.Substring(3, 2).ToLower();

                                texts_tmp = (string)dataGridView1.Rows[e.RowIndex].Cells[3].Value;  //SYNC CODE                         
                                EEData[2566 + e.RowIndex * 2] = texts_tmp.Substring(0, 2).ToLower();
                                EEData[2567 + e.RowIndex * 2] = texts_tmp.Substring(2, 2).ToLower();

                                EEPROM[1542 + e.RowIndex * 2] = Convert.ToByte(EEData[1542 + e.RowIndex * 2].Substring(0, 2), 16);
                                EEPROM[1543 + e.RowIndex * 2] = Convert.ToByte(EEData[1543 + e.RowIndex * 2].Substring(0, 2), 16);//SERIAL CODE
                                EEPROM[2054 + e.RowIndex * 2] = Convert.ToByte(EEData[2054 + e.RowIndex * 2].Substring(0, 2), 16);

                                EEPROM[2566 + e.RowIndex * 2] = Convert.ToByte(EEData[2566 + e.RowIndex * 2].Substring(0, 2), 16);//SYNC CODE
                                EEPROM[2567 + e.RowIndex * 2] = Convert.ToByte(EEData[2567 + e.RowIndex * 2].Substring(0, 2), 16);
                            }


                            // Here the rebuild sits inside the try. An exception during the writes
                            // skips it, and texts_final keeps the value from the previous change.
                            texts_final = null;
                            for (i = 0; i < 4096; i++) texts_final += EEData[i];
                        }
                        catch (Exception) { }
                    }

                    #endregion

                    // Applies only to a change in the last grid row, whatever the brand.
                    // BeginInvoke posts the clearing of the current cell so it runs after this
                    // event's processing returns, outside the grid's own cell-change handling.
                    if (e.RowIndex == dataGridView1.RowCount - 1)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            dataGridView1.CurrentCell = null;
                        }));
                    }
                }
                #endregion
            }
        }
    }
}
