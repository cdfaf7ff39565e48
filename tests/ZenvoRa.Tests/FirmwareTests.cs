using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    public static class Firmware
    {
        public static readonly string Server = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(typeof(Firmware).Assembly.Location), "../../../../../stubs/files/www"));

        /// <summary>Clicks a button even while it is hidden, as its Click event would.</summary>
        public static void RaiseClick(App app, string button)
        {
            app.Ui(() => typeof(Control).GetMethod("OnClick", App.All).Invoke(app.Get<Button>(button), new object[] { EventArgs.Empty }));
        }
    }

    [Collection("App")]
    [Trait("Device", "lite")]
    public class LiteFirmwareTests
    {
        private readonly App app = App.Instance;

        private byte[] Uploaded(byte[] firmware)
        {
            int blocks = (firmware.Length + 127) / 128;
            return firmware.Concat(Enumerable.Repeat((byte)0x1A, blocks * 128 - firmware.Length)).ToArray();
        }

        [Fact]
        public void InstallSendsAGblFileByXModemAndReconnects()
        {
            byte[] firmware = App.RandomImage(300, 31);
            string path = App.TempPath(".gbl");
            File.WriteAllBytes(path, firmware);
            app.Connect();
            int messages = app.Messages.Count;
            app.Ui(() => app.Files.Enqueue(path));
            app.Command("install");
            Assert.Equal(Uploaded(firmware), app.DeviceFile("firmware.bin"));
            Assert.Contains("Install succeeded.", app.Messages.Skip(messages));
            Assert.True(app.Connected);
            Assert.Contains("HCD-Lite Connected", app.Message);

            // A file of another kind is refused, also after an install.
            string text = App.TempPath(".txt");
            File.WriteAllBytes(text, App.RandomImage(200, 33));
            app.Ui(() => app.Files.Enqueue(text));
            app.Command("install");
            Assert.Equal("File Format Error.", app.LastTip());
            Assert.Equal(Uploaded(firmware), app.DeviceFile("firmware.bin"));
        }

        [Fact]
        public void InstallDecodesAnRhlFileAndTheNextTestCommandSendsItsGblAsItIs()
        {
            byte[] firmware = App.RandomImage(256, 32);
            // .rhl: reversed, each byte ^ 0x15, + 9, ^ 0x21.
            byte[] rhl = firmware.Reverse().Select(b => (byte)(((b ^ 0x15) + 9) ^ 0x21)).ToArray();
            string path = App.TempPath(".rhl");
            File.WriteAllBytes(path, rhl);
            app.Connect();
            app.Ui(() => app.Files.Enqueue(path));
            app.Command("install");
            Assert.Equal(Uploaded(firmware), app.DeviceFile("firmware.bin"));
            app.Connect();
            app.Command("test12345");
            Assert.Equal(Uploaded(File.ReadAllBytes(Path.Combine(Firmware.Server, "HCD-Lite/Pretest/MHZ_12345.gbl"))), app.DeviceFile("firmware.bin"));
        }

        [Fact]
        public void TestCommandInstallsThePretestFirmwareFromTheServer()
        {
            byte[] firmware = File.ReadAllBytes(Path.Combine(Firmware.Server, "HCD-Lite/Pretest/MHZ_12345.gbl"));
            app.Connect();
            int messages = app.Messages.Count;
            app.Command("test12345");
            Assert.Equal(Uploaded(firmware), app.DeviceFile("firmware.bin"));
            Assert.Contains("Install succeeded.", app.Messages.Skip(messages));
            app.Command("test99999");
            Assert.Equal("No test file.", app.Message);
        }

        [Fact]
        public void RecoverliteEndsInItsFailureWithoutAVersionList()
        {
            app.Connect();
            app.Command("recoverlite");
            Assert.Equal("Recover failed", app.Message);
        }

        [Fact]
        public void UninstallIsRefusedOnTheLite()
        {
            app.Connect();
            app.Command("uninstall");
            Assert.Equal("HCD-Lite cannot be uninstalled", app.Message);
        }

        [Fact]
        public void UpgradeStaysHiddenAndItsLiteBranchFindsNoFirmware()
        {
            app.Connect();
            Assert.False(app.Ui(() => app.Get<Button>("button_WOC7").Visible));
            Firmware.RaiseClick(app, "button_WOC7");
            Assert.StartsWith("Update failed.The remote server returned an error: (404)", app.LastTip());
            Assert.Equal("Load failed.", app.Message);
        }

        [Fact]
        public void UpgradeSendsTheNewVersionByXModemAndShowsWhatStopsIt()
        {
            // 513 blocks: long enough for the port to be lost part-way.
            byte[] firmware = App.RandomImage(64 * 1024 + 100, 35);
            string release = Path.Combine(Firmware.Server, "HCD-Lite/Release");
            Directory.CreateDirectory(release);
            string path = Path.Combine(release, "MHZ_3.0.0.gbl");
            File.WriteAllBytes(path, firmware);
            try
            {
                app.Set("Lite_Master_FW_ver", 300);
                app.Connect();
                int messages = app.Messages.Count;
                Firmware.RaiseClick(app, "button_WOC7");
                Assert.Equal(Uploaded(firmware), app.DeviceFile("firmware.bin"));
                Assert.Contains("Update completed.", app.Messages.Skip(messages));

                // A device that does not answer the handshake, after an update that went well, gets nothing.
                app.Connect();
                int from = app.DeviceLog().Length;
                app.SignalDevice("STOP");
                try
                {
                    Assert.True(Task.Run(() => Firmware.RaiseClick(app, "button_WOC7")).Wait(20000));
                    Assert.Equal("Load failed.", app.Message);
                }
                finally
                {
                    app.SignalDevice("CONT");
                }
                App.WaitFor(() => app.DeviceLogSince(from).Length > 0);
                Thread.Sleep(200);

                // A port lost part-way fails the update.
                app.Connect();
                from = app.DeviceLog().Length;
                messages = app.Messages.Count;
                Task click = Task.Run(() => Firmware.RaiseClick(app, "button_WOC7"));
                App.WaitFor(() => app.DeviceLogSince(from).Contains("31"));
                app.Get<SerialPort>("comport").Close();
                Assert.True(click.Wait(20000));
                Assert.Contains(app.Messages.Skip(messages), m => m.StartsWith("Update failed."));
                Assert.DoesNotContain("Update completed.", app.Messages.Skip(messages));
            }
            finally
            {
                File.Delete(path);
                Directory.Delete(release);
                app.Set("Lite_Master_FW_ver", 0);
                // The emulator is left in the upload: a block of zeros (refused) and an ETB end it.
                app.Ui(() =>
                {
                    SerialPort port = app.Get<SerialPort>("comport");
                    if (!port.IsOpen)
                        port.Open();
                    port.Write(new byte[133], 0, 133);
                    port.Write(new byte[] { 0x17 }, 0, 1);
                });
                Thread.Sleep(200);
            }
        }
    }

    [Collection("App")]
    [Trait("Device", "900")]
    public class Hcd900FirmwareTests
    {
        private readonly App app = App.Instance;

        private static byte[] Hex(string path)
        {
            return App.Instance.Form.ParseHexFile(File.ReadAllLines(path));
        }

        [Fact]
        public void InstallSendsAHexFileInBlocksAndReconnects()
        {
            string folder = App.TempPath("");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "TO 1006.03 FROM U1006.02.hex");
            File.Copy(Path.Combine(Firmware.Server, "updata/Release/TO 1006.03 FROM U1006.02.hex"), path);
            app.Connect();
            int messages = app.Messages.Count;
            app.Ui(() => app.Files.Enqueue(path));
            app.Command("install");
            Assert.Equal(Hex(path), app.DeviceFile("firmware.bin"));
            Assert.Contains(app.Messages.Skip(messages), m => m.StartsWith("Install 1006.03") && m.Contains("Completed : 100"));
            Assert.Contains("Install succeeded.", app.Messages.Skip(messages));
            Assert.Contains("HCD-900 Connected", app.Message);

            // A file of another kind is refused, also after an install, and nothing is erased.
            string text = Path.Combine(folder, "TO 1006.04 FROM U1006.03.txt");
            File.Copy(path, text);
            int from = app.DeviceLog().Length;
            app.Ui(() => app.Files.Enqueue(text));
            app.Command("install");
            Assert.Equal("File Format Error.", app.LastTip());
            Assert.Equal("No installation file.", app.Message);
            Assert.DoesNotContain(app.DeviceLogSince(from), line => line.StartsWith("55 55 03 53"));

            // So is a .hex file that does not parse.
            string bad = Path.Combine(folder, "TO 1006.04 FROM U1006.03.hex");
            File.WriteAllText(bad, ":0300300002337A1F");
            app.Ui(() => app.Files.Enqueue(bad));
            app.Command("install");
            Assert.Equal("File error.", app.LastTip());
            Assert.Equal("No installation file.", app.Message);
            Assert.DoesNotContain(app.DeviceLogSince(from), line => line.StartsWith("55 55 03 53"));
        }

        [Fact]
        public void InstallFailsAtABlockTheDeviceDoesNotAnswer()
        {
            // 48 KiB in Intel hex records of 16 bytes: 192 blocks.
            byte[] firmware = App.RandomImage(48 * 1024, 34);
            string folder = App.TempPath("");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "TO 1006.03 FROM U1006.02.hex");
            File.WriteAllLines(path, Enumerable.Range(0, firmware.Length / 16).Select(n =>
            {
                byte[] record = new byte[] { 16, (byte)(n * 16 >> 8), (byte)(n * 16), 0 }.Concat(firmware.Skip(n * 16).Take(16)).ToArray();
                return ":" + BitConverter.ToString(record).Replace("-", "") + ((byte)-record.Sum(b => b)).ToString("X2");
            }).Concat(new[] { ":00000001FF" }));
            app.Connect();
            app.Ui(() => app.Files.Enqueue(path));
            Task stop = Task.Run(() =>
            {
                App.WaitFor(() => app.DeviceFile("firmware.bin").Length >= 20 * 256, 60000);
                app.SignalDevice("STOP");
            });
            try
            {
                Assert.True(Task.Run(() => app.Command("install")).Wait(60000));
                Assert.Equal("Install Failed", app.Message);
                Assert.True(app.DeviceFile("firmware.bin").Length < firmware.Length);
            }
            finally
            {
                stop.Wait();
                app.SignalDevice("CONT");
            }
        }

        [Fact]
        public void InstallWithAVersionTakesTheFileFromTheFtpList()
        {
            app.Connect();
            int messages = app.Messages.Count;
            app.Command("install1005.03");
            Assert.Equal(Hex(Path.Combine(Firmware.Server, "updata/Install/TO 1005.03 FROM U1005.02.hex")), app.DeviceFile("firmware.bin"));
            Assert.Contains("Install succeeded.", app.Messages.Skip(messages));
            app.Command("install1009.99");
            Assert.Equal("No installation file.", app.Message);
            app.Command("install1006.0x");
            Assert.Equal("No installation file.", app.Message);
        }

        [Fact]
        public void UninstallRemovesTheFirmware()
        {
            app.Connect();
            int from = app.DeviceLog().Length;
            app.Command("uninstall");
            Assert.Equal("Uninstallation completed.", app.Message);
            Assert.False(app.Connected);
            Assert.Contains("55 55 01 00 ff 04", app.DeviceLogSince(from));         // the query, its checksum making the bytes add up to 0
            Assert.Contains("55 55 03 53 00 00 00 aa 04", app.DeviceLogSince(from));
        }

        [Fact]
        public void Recover900WaitsForTheRestartAndReinstalls()
        {
            app.Connect();
            Task restart = Task.Run(() =>
            {
                Thread.Sleep(2500);
                app.SignalDevice("USR1");
            });
            app.Command("recover900");
            restart.Wait();
            Assert.Equal("Recover succeeded", app.Message);
            Assert.Equal(Hex(Path.Combine(Firmware.Server, "updata/Release/TO 1006.02 FROM U1006.01.hex")), app.DeviceFile("firmware.bin"));
            Assert.True(app.Connected);
        }

        [Fact]
        public void UpgradeStaysHiddenAndItsHcd900BranchTakesTheNextVersion()
        {
            app.Connect();
            Assert.False(app.Ui(() => app.Get<Button>("button_WOC7").Visible));
            int messages = app.Messages.Count;
            Firmware.RaiseClick(app, "button_WOC7");
            Assert.Contains("Update completed.", app.Messages.Skip(messages));
            Assert.Equal(Hex(Path.Combine(Firmware.Server, "updata/Release/TO 1006.03 FROM U1006.02.hex")), app.DeviceFile("firmware.bin"));

            // With a newer version known, its file is the one installed when the server has it.
            string master = Path.Combine(Firmware.Server, "updata/Release/TO 1006.05 FROM U1006.02.hex");
            File.Copy(Path.Combine(Firmware.Server, "updata/Release/TO 1006.02 FROM U1006.01.hex"), master);
            try
            {
                app.Set("HCD900_Master_FW_ver", 1006.05);
                Firmware.RaiseClick(app, "button_WOC7");
                Assert.Equal(Hex(master), app.DeviceFile("firmware.bin"));
            }
            finally
            {
                File.Delete(master);
                app.Set("HCD900_Master_FW_ver", 0.0);
            }
        }
    }

    [Collection("App")]
    [Trait("Device", "none")]
    public class CommandTests
    {
        private readonly App app = App.Instance;

        [Fact]
        public void AnUnknownWordIsAWrongCommandAndHelpDoesNothing()
        {
            app.Command("hello");
            Assert.Equal("Wrong Command.", app.Message);
            app.Command("help");
            Assert.Equal("Wrong Command.", app.Message);
            Assert.Equal("", app.Ui(() => app.Get<TextBox>("textBox1").Text));
        }

        [Fact]
        public void ParseHexFileKeepsDataRecordsAndChecksEachRecord()
        {
            string[] file = { ":020000040000FA", "", "comment", ":0300300002337A1E", ":00000001FF" };
            Assert.Equal(new byte[] { 0x02, 0x33, 0x7A }, app.Form.ParseHexFile(file));
            Assert.Throws<FormatException>(() => app.Form.ParseHexFile(new[] { ":0300300002337A1F" }));   // checksum
            Assert.Throws<FormatException>(() => app.Form.ParseHexFile(new[] { ":03003000" }));            // too short
            Assert.Throws<FormatException>(() => app.Form.ParseHexFile(new[] { ":0400300002337A1E" }));   // data missing
        }
    }
}
