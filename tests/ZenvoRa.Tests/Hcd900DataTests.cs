using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    [Collection("App")]
    [Trait("Device", "900")]
    public class Hcd900DataTests
    {
        private readonly App app = App.Instance;

        [Fact]
        public void WriteSendsTheImageInFramesToTheHcd900()
        {
            byte[] image = App.RandomImage(1024, 21);
            app.Connect();
            app.Load("NEO-JCM", "NEO-JCM TM 126", image);
            app.Click("button_WOC2");
            Assert.Equal("Write completed!", app.Message);
            Assert.Equal("Write completed!", app.LastTip());
            Assert.Equal(image, app.DeviceFile("eeprom.bin"));

            // ERREKA 500's 4096 bytes go in two passes, the second one from the second half.
            image = App.RandomImage(4096, 23);
            app.Load("ERREKA", "ERREKA 500", image);
            app.Click("button_WOC2");
            Assert.Equal("Write completed!", app.Message);
            Assert.Equal(image, app.DeviceFile("eeprom.bin").Reverse().Take(4096).Reverse());   // the emulator keeps appending until an address repeats

            // A write that the device does not answer fails, after one that succeeded.
            app.SignalDevice("STOP");
            try
            {
                app.Click("button_WOC2");
                Assert.Equal("Write failed!", app.Message);
            }
            finally
            {
                app.SignalDevice("CONT");
            }

            // With no model chosen only a message is shown, and the receive loop goes on.
            app.Ui(() => app.Get<ComboBox>("comboBox2").SelectedIndex = -1);
            app.Click("button_WOC2");
            Assert.Equal("Choose manufacturer.", app.LastTip());
            Assert.True(app.Get<ManualResetEvent>("pauseEvent_Receive").WaitOne(0));
        }

        [Fact]
        public void CreateTxOnTheHcd900SendsTheReproduceFrame()
        {
            app.Connect();
            app.Load("NICE", "NICE-BM 250", App.RandomImage(512, 22));
            app.Ui(() => app.Grid.Rows[5].Selected = true);
            string serial = app.Ui(() => (string)app.Grid.Rows[5].Cells[1].Value);
            string sync = app.Ui(() => (string)app.Grid.Rows[5].Cells[3].Value);
            int from = app.DeviceLog().Length;
            app.Click("button_WOC3");
            Assert.Equal("Your computer does not support this function.", app.LastTip());

            // 55 55 16, serial (4 bytes), sync (2), seed, distributor, serial adjustment and DISC
            // (4 bytes each, all 0 here), the checksum, 04; 04, 05 and 55 behind an 05.
            List<byte> body = new List<byte> { 0x16 };
            body.AddRange(BitConverter.GetBytes(Convert.ToUInt32(serial, 16)).Reverse());
            body.AddRange(BitConverter.GetBytes(Convert.ToUInt16(sync, 16)).Reverse());
            body.AddRange(new byte[16]);
            body.Add((byte)(0 - body.Sum(b => b)));
            List<byte> frame = new List<byte> { 0x55, 0x55 };
            foreach (byte b in body)
                frame.AddRange(b == 0x04 || b == 0x05 || b == 0x55 ? new byte[] { 0x05, b } : new[] { b });
            frame.Add(0x04);
            string expected = BitConverter.ToString(frame.ToArray()).Replace("-", " ").ToLower();
            App.WaitFor(() => app.DeviceLogSince(from).Contains(expected));
        }
    }
}
