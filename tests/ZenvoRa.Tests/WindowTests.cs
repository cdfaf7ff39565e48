using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    [Collection("App")]
    [Trait("Device", "none")]
    public class WindowTests
    {
        private readonly App app = App.Instance;

        [Fact]
        public void StartShowsTheMainMenuAndTheBrandPage()
        {
            Assert.IsType<UserControl0>(app.StartMenu);
            Assert.IsType<UserControl3>(app.StartContent);
        }

        [Fact]
        public void StartChecksTheServerAndTheDrivers()
        {
            Assert.Equal(2.9, app.Get<double>("Official_ver"));
            Assert.Contains("Check failed(version) : The remote server returned an error: (403)", app.StartMessage);
            Assert.Contains("Please install the PL2303GC driver.", app.Tips);
            Assert.Contains("Please install the PL2303HXD driver.", app.Tips);
        }

        [Fact]
        public void DriverPromptsOkDownloadsEachInstallerIntoTheProgramsLibFolder()
        {
            // The program's own build output, whose lib folder the build makes.
            string program = Path.GetFullPath(Path.Combine(Firmware.Server, "../../../src/bin/Debug/net48")) + "/";
            string[] installers = { "PL23XX-M_LogoDriver_Setup_4210_20240105.exe", "PL2303_DriverInstaller_1181_20170504.exe" };
            string directory = app.Get<string>("APPDirectory");
            foreach (string installer in installers)
                File.Delete(Path.Combine(program, "lib", installer));
            try
            {
                app.Set("APPDirectory", program);
                app.Ui(() => { app.Answers.Enqueue(DialogResult.OK); app.Answers.Enqueue(DialogResult.OK); });
                app.Ui(() => typeof(Form1).GetMethod("Form1_Shown", App.All).Invoke(app.Form, new object[] { app.Form, EventArgs.Empty }));
                foreach (string installer in installers)
                    Assert.Equal(File.ReadAllBytes(Path.Combine(Firmware.Server, "FenlaviaHCD", installer)), File.ReadAllBytes(Path.Combine(program, "lib", installer)));
                foreach (string driver in new[] { "PL2303GC", "PL2303HXD" })
                    Assert.Contains("Preparing to install the " + driver + " driver..." + Environment.NewLine + "Install failed : ", app.Message);
            }
            finally
            {
                app.Set("APPDirectory", directory);
                foreach (string installer in installers)
                    File.Delete(Path.Combine(program, "lib", installer));
            }
        }

        [Fact]
        public void LanguageRelabelsTheWindowAndThePagesAndIsKept()
        {
            try
            {
                app.Ui(() => app.Get<ComboBox>("comboBox3").SelectedIndex = 4);
                Assert.Equal("Écrire", app.Ui(() => app.Get<Button>("button_WOC2").Text));
                Assert.Equal("Vente", app.Ui(() => app.Get<DataGridView>("dataGridView1").Columns[6].HeaderText));
                foreach (string page in new[] { "MainPage", "HCD900Page", "HCDLitePage" })
                    Assert.Equal("Accueil", app.Ui(() => app.Get<Control>(page).Controls.Find("button1", true)[0].Text));
                Assert.Contains(app.Ui(() => app.Get<Control>("FreqPage").Controls.OfType<Label>().First().Text), "Fréquence");
                // What the next start reads: the saved settings, read again from the file.
                var settings = (System.Configuration.ApplicationSettingsBase)typeof(Form1).Assembly
                    .GetType("ZenvoRa.Properties.Settings").GetProperty("Default", App.All).GetValue(null);
                settings.Reload();
                Assert.Equal(4, settings["ComboBox3"]);
            }
            finally
            {
                app.Ui(() => app.Get<ComboBox>("comboBox3").SelectedIndex = 1);
            }
        }

        [Fact]
        public void ManufacturerAndModelGiveBrandAndIC()
        {
            app.Select("GO", "GO 500");
            Assert.Equal(new[] { "GO 500", "24C32" }, new[] { app.Get<string>("Brand"), app.Get<string>("IC") });
            app.Select("NEO-JCM", "NEO-JCM TM 2G 126");
            Assert.Equal(new[] { "NEO-JCM TM 2G 126", "93C66-16" }, new[] { app.Get<string>("Brand"), app.Get<string>("IC") });
            app.Select("Fenlavia", "HSⅡ");
            Assert.Equal(new[] { "Fenlavia", "24C64" }, new[] { app.Get<string>("Brand"), app.Get<string>("IC") });
            app.Select("Professional", "93C46-8");
            Assert.Equal(new[] { "Fenlavia", "93C46-8" }, new[] { app.Get<string>("Brand"), app.Get<string>("IC") });
        }

        [Fact]
        public void MainMenuShowsTheGridOrTheBrandPage()
        {
            Panel content = app.Get<Panel>("panel2");
            Control menu = app.Get<Control>("MainPage");
            app.Ui(() => ((Button)menu.Controls.Find("button2", true)[0]).PerformClick());
            Assert.False(app.Ui(() => content.Visible));
            app.Ui(() => ((Button)menu.Controls.Find("button1", true)[0]).PerformClick());
            Assert.True(app.Ui(() => content.Visible));
            Assert.IsType<UserControl3>(app.Ui(() => content.Controls[0]));
        }

        [Fact]
        public void WriteNeedsAConnectionAndExportNeedsData()
        {
            app.Click("button_WOC4");
            app.Click("button_WOC2");
            Assert.Equal("No connection.", app.LastTip());
            app.Click("button_WOC8");
            Assert.Equal("No Data.", app.LastTip());
        }
    }
}
