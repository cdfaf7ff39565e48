/*
 * Exports the form's loaded data when the export button is clicked, and the current Brand value
 * picks the format. For "Fenlavia", EEData is laid out as grouped text, passed through
 * EncryptContent with encryptionKey1, and saved to a chosen .txt file. For any other brand,
 * dataGridView1 is copied into a new Excel workbook through COM interop, with rows coloured by
 * their status cell, and saved as .xls or .xlsx. When Program is false, nothing is exported and a
 * no-data message in the current Language goes to textBox11 and Tip.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Drawing;
using System.Media;
namespace ZenvoRa
{   
    public partial class Form1 : Form
    {
        private void button_WOC8_Click(object sender, EventArgs e)
        {
            // Program true leads to an export; false leads only to the no-data message below.
            if (Program == true)
            {            
                if(Brand == "Fenlavia")
                {
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Filter = "Text Files (*.txt)|*.txt";
                    if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string filePath1 = saveFileDialog1.FileName;

                        StringBuilder sb1 = new StringBuilder();
                        // Values are written 16 per line, separated by spaces, with no space after
                        // the last value of a line or of the array. For 256 values this gives
                        // eight lines, a blank line, eight more lines, and a trailing newline.
                        for (int i = 0; i < EEData.Length; i++)
                        {
                            if (i > 0 && i % 16 == 0)
                            {
                                sb1.AppendLine();
                            }

                            sb1.Append(EEData[i]);

                            if (i % 16 != 15 && i != EEData.Length - 1)
                            {
                                sb1.Append(" ");
                            }

                            // The break after index 127 combines with the break before index 128
                            // to leave an empty line between each block of 128 values.
                            if (i % 128 == 127)
                            {
                                sb1.AppendLine();
                            }
                        }

                        // Only the encrypted text reaches the disk; the plain layout built above
                        // is never saved.
                        string encryptedData = EncryptContent(sb1.ToString(), encryptionKey1); // 加密數據
                        File.WriteAllText(filePath1, encryptedData); // 儲存加密後的數據
                    }
                } else if(Brand != "Fenlavia")
                { 
                    try
                    {
                        // If Excel cannot be started, the constructor throws and the outer catch
                        // ends the handler without any message.
                        Excel.Application excelApp = new Excel.Application();

                        if (excelApp == null)
                        {
                            MessageBox.Show("Excel 無法啟動", "錯誤", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        Excel.Workbook workbook1 = excelApp.Workbooks.Add();
                        Excel.Worksheet worksheet1 = workbook1.Sheets[1];
                        worksheet1.Name = "DataGridView Data";
                        Excel.Range range = worksheet1.Cells;

                        // Text format stops Excel from turning entries such as leading-zero values
                        // into numbers.
                        range.NumberFormat = "@"; // 將儲存格格式設置為文字
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                        // 添加列标题
                        for (int i = 0; i < dataGridView1.Columns.Count; i++)
                        {
                            worksheet1.Cells[1, i + 1] = dataGridView1.Columns[i].HeaderText;
                            // The pixel width is integer-divided by 7 to get an Excel character
                            // width, so a 100-pixel column becomes 14.
                            worksheet1.Columns[i + 1].ColumnWidth = dataGridView1.Columns[i].Width / 7;
                        }

                        for (int i = 0; i < dataGridView1.Columns.Count; i++)
                        {
                            worksheet1.Cells[1, i + 1] = dataGridView1.Columns[i].HeaderText;
                            worksheet1.Columns[i + 1].ColumnWidth = dataGridView1.Columns[i].Width / 7;
                        }

                        // 添加行数据
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            // The seventh grid cell holds the status. A grid with fewer than seven
                            // columns makes this index throw, and the outer catch then ends the
                            // export.
                            string value = dataGridView1.Rows[i].Cells[6].Value?.ToString();

                            if (value == "Vendido" || value == "Disponible")
                            {
                                for (int j = 0; j < 7; j++)
                                {
                                    // Grid row i goes to Excel row i + 2 because Excel is 1-based
                                    // and row 1 holds the headers.
                                    dynamic cell = worksheet1.Cells[i + 2, j + 1];
                                    cell.Value = dataGridView1.Rows[i].Cells[j].Value?.ToString();
                                    if (value == "Vendido")
                                    {
                                        // Excel's Interior.Color expects an OLE colour value, so
                                        // the .NET Color is converted first.
                                        cell.Interior.Color = ColorTranslator.ToOle(Color.Red);
                                    }
                                    else if (value == "Disponible")
                                    {
                                        cell.Interior.Color = ColorTranslator.ToOle(Color.Green);
                                    }
                                }
                            }
                            worksheet1.Cells[i + 2, 7] = dataGridView1.Rows[i].Cells[6].Value?.ToString();

                            // Every column of every row is written as text whatever its status,
                            // and the fills set above stay on the first seven cells.
                            for (int j = 0; j < dataGridView1.Columns.Count; j++)
                            {
                                worksheet1.Cells[i + 2, j + 1].Value = dataGridView1.Rows[i].Cells[j].Value?.ToString();
                            }
                        }


                        // 保存 Excel 文件
                        SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Excel Files|*.xlsx;*.xls" };
                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            try
                            {
                                // A name ending in ".xls" gets the legacy workbook format; any
                                // other name gets the default .xlsx format.
                                workbook1.SaveAs(saveFileDialog.FileName, saveFileDialog.FileName.EndsWith(".xls") ? Excel.XlFileFormat.xlWorkbookNormal : Excel.XlFileFormat.xlWorkbookDefault, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                            catch (Exception ex)
                            {
                                // Save errors are reported through Tip, and the workbook is still
                                // closed afterwards.
                                Tip(ex.Message, 2);
                            }
                        }

                        // 關閉 Excel 文件並释放资源
                        workbook1.Close(false, Type.Missing, Type.Missing);
                        excelApp.Quit();
                        // Releasing the COM references lets the Excel process end after Quit.
                        Marshal.ReleaseComObject(workbook1);
                        Marshal.ReleaseComObject(excelApp);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
            else if (Program == false)
            {
                // If Language matches none of these values, no message is shown.
                if(Language == "中文")
                {
                    textBox11.Text = "沒有資料!";
                    Tip("沒有資料!",1);
                }
                else if(Language == "English")
                {
                    textBox11.Text = "No Data.";
                    Tip("No Data.",1);
                }
                else if (Language == "Español")
                {
                    textBox11.Text = "Sin datos.";
                    Tip("Sin datos.", 1);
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
        /// <summary>
        /// Disabling a focused control makes WinForms move focus away from it, and re-enabling it
        /// right away keeps the box usable, so moving the mouse off the box takes its focus.
        /// </summary>
        private void textBox1_MouseLeave(object sender, EventArgs e)
        {
            textBox1.Enabled = false;
            textBox1.Enabled = true;
        }
            }
}
