using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    /// <summary>
    /// The program, started once for the whole run as Program.Main starts it: Form1 in
    /// Application.Run on an STA thread. Form1's background threads are static and start once, so
    /// every test shares this window. A timer on the UI thread answers the modal dialogs: Form3
    /// (Tip) with the answers queued in Answers, Cancel when none is queued, and the file dialogs
    /// with the path queued in Files.
    /// </summary>
    public sealed class App
    {
        private static readonly object gate = new object();
        private static App instance;
        private static Exception startFailure;
        public static readonly BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public Form1 Form;
        public readonly List<string> Tips = new List<string>();
        public readonly List<string> Messages = new List<string>();   // every text of textBox11
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public readonly Queue<string> Files = new Queue<string>();
        public readonly List<Form> Dialogs = new List<Form>();
        public readonly string State = Environment.GetEnvironmentVariable("ZENVORA_STATE");
        // What the window showed once Form1_Shown had run.
        public string StartMessage;
        public Control StartMenu, StartContent;

        public static App Started
        {
            get { return instance; }
        }

        public static App Instance
        {
            get
            {
                lock (gate)
                {
                    // A start that failed (no display, say) fails every later test at once.
                    if (startFailure != null)
                        throw new TimeoutException("Form1 did not start", startFailure);
                    try { return instance ?? (instance = new App()); }
                    catch (Exception e) { startFailure = e; throw; }
                }
            }
        }

        private App()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Form = new Form1();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                Get<TextBox>("textBox11").TextChanged += (s, e) => Messages.Add(((TextBox)s).Text);
                Form.Shown += (s, e) =>
                {
                    StartMessage = Get<TextBox>("textBox11").Text;
                    StartMenu = Get<Panel>("panel1").Controls[0];
                    StartContent = Get<Panel>("panel2").Controls[0];
                    shown.Set();
                };
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            if (!shown.WaitOne(60000))
                throw new TimeoutException("Form1 did not start");
            Ui(() => Get<ComboBox>("comboBox3").SelectedIndex = 1);
        }

        private void Answer()
        {
            Form3 frm3 = (Form3)typeof(Form1).GetField("frm3", All).GetValue(null);
            if (frm3.Visible)
            {
                Tips.Add(frm3.Controls.OfType<Label>().First().Text);
                frm3.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Cancel;
                return;
            }
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (dialog == Form || dialog == frm3 || !dialog.Visible || dialog.Modal == false)
                    continue;
                if (dialog.GetType().FullName.Contains("DialogForm"))
                {
                    if (Files.Count > 0)
                        FillFileDialog(dialog, Files.Dequeue());
                }
                else
                {
                    // Any other dialog (Form6) is kept for the test to read, and closed with OK.
                    Dialogs.Add(dialog);
                    dialog.DialogResult = DialogResult.OK;
                }
            }
        }

        // Mono's file dialogs (a CommonDialog+DialogForm): the path goes in the name box, then
        // the accept button is clicked.
        private static void FillFileDialog(Form dialog, string path)
        {
            List<Control> controls = new List<Control>();
            Stack<Control> open = new Stack<Control>(new[] { (Control)dialog });
            while (open.Count > 0)
            {
                Control control = open.Pop();
                controls.Add(control);
                foreach (Control child in control.Controls)
                    open.Push(child);
            }
            controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            ((Button)dialog.AcceptButton).PerformClick();
        }

        public void Ui(Action action)
        {
            Form.Invoke(action);
        }

        public T Ui<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        /// <summary>A field of Form1, static or not.</summary>
        public T Get<T>(string name)
        {
            FieldInfo field = typeof(Form1).GetField(name, All);
            return (T)field.GetValue(field.IsStatic ? null : Form);
        }

        public void Set(string name, object value)
        {
            FieldInfo field = typeof(Form1).GetField(name, All);
            field.SetValue(field.IsStatic ? null : Form, value);
        }

        public string Message
        {
            get { return Ui(() => Get<TextBox>("textBox11").Text); }
        }

        /// <summary>Types a command into the command box and presses Enter.</summary>
        public void Command(string command)
        {
            Ui(() =>
            {
                TextBox box = Get<TextBox>("textBox1");
                box.Text = command;
                typeof(Control).GetMethod("OnKeyDown", All).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
            });
        }

        public void Click(string button)
        {
            Ui(() => Get<Button>(button).PerformClick());
        }

        /// <summary>
        /// Clicks button n of a menu page once it is enabled (the HCD-900 menu is disabled while
        /// the device is sending).
        /// </summary>
        public void MenuClick(string page, int n)
        {
            WaitFor(() => Ui(() =>
            {
                Button button = (Button)Get<Control>(page).Controls.Find("button" + n, true)[0];
                if (!button.Enabled)
                    return false;
                button.PerformClick();
                return true;
            }));
        }

        /// <summary>The frames a function page shows, one line each.</summary>
        public string PageText(string page)
        {
            return Ui(() => Get<Control>(page).Controls.OfType<TextBox>().First().Text);
        }

        public Control Content
        {
            get { return Ui(() => Get<Panel>("panel2").Controls.Count > 0 ? Get<Panel>("panel2").Controls[0] : null); }
        }

        public Control Menu
        {
            get { return Ui(() => Get<Panel>("panel1").Controls[0]); }
        }

        /// <summary>Switches the connection off, then on: the emulated device is found.</summary>
        public void Connect()
        {
            Toggle(false);
            Toggle(true);
            Assert.True(Connected);
        }

        /// <summary>Switches the connection and waits for the switch's handler to end.</summary>
        public void Toggle(bool on)
        {
            Ui(() => Get<CheckBox>("toggleSwitch1").Checked = on);
        }

        public bool Connected
        {
            get { return Ui(() => Get<CheckBox>("toggleSwitch1").Checked); }
        }

        /// <summary>The device log from line `from` on.</summary>
        public string[] DeviceLogSince(int from)
        {
            return DeviceLog().Skip(from).ToArray();
        }

        /// <summary>
        /// Writes an image as copyeeprom reads it: two hex digits a byte, 16 a line.
        /// </summary>
        public static string ImageFile(byte[] image)
        {
            string path = TempPath(".txt");
            File.WriteAllText(path, string.Join(Environment.NewLine, Enumerable.Range(0, (image.Length + 15) / 16)
                .Select(line => string.Join(" ", image.Skip(line * 16).Take(16).Select(b => b.ToString("x2"))))));
            return path;
        }

        /// <summary>A new path in the temporary folder, ending in extension.</summary>
        public static string TempPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "zenvora-" + Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>Sends a signal (STOP, CONT, USR1 for a restart) to the device emulator.</summary>
        public void SignalDevice(string signal)
        {
            string pid = File.ReadAllText(Path.Combine(State, "device.pid")).Trim();
            System.Diagnostics.Process.Start("kill", "-" + signal + " " + pid).WaitForExit();
        }

        public static byte[] RandomImage(int size, int seed)
        {
            byte[] image = new byte[size];
            new Random(seed).NextBytes(image);
            return image;
        }

        /// <summary>Chooses the model, then loads the image with the copyeeprom command.</summary>
        public void Load(string manufacturer, string model, byte[] image)
        {
            Select(manufacturer, model);
            Ui(() => Files.Enqueue(ImageFile(image)));
            Command("copyeeprom");
        }

        public DataGridView Grid
        {
            get { return Get<DataGridView>("dataGridView1"); }
        }

        public void Select(string manufacturer, string model)
        {
            Ui(() =>
            {
                ComboBox brands = Get<ComboBox>("comboBox1");
                brands.SelectedIndex = brands.Items.IndexOf(manufacturer);
                ComboBox models = Get<ComboBox>("comboBox2");
                models.SelectedIndex = models.Items.IndexOf(model);
            });
        }

        public string LastTip()
        {
            return Ui(() => Tips.LastOrDefault());
        }

        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met");
                Thread.Sleep(50);
            }
        }

        /// <summary>What the device emulator wrote to its state folder.</summary>
        public byte[] DeviceFile(string name)
        {
            string path = Path.Combine(State, name);
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        public string[] DeviceLog()
        {
            string path = Path.Combine(State, "frames.log");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }
    }

    /// <summary>
    /// Ends the program after the last test by closing its window: Form1_FormClosing lets the
    /// threads and the port go and calls Application.Exit, which under Mono raises FormClosing
    /// again (a run that overflowed the stack there would write no results).
    /// </summary>
    public sealed class AppClosing : IDisposable
    {
        public void Dispose()
        {
            App app = App.Started;
            if (app != null)
                app.Ui(app.Form.Close);
        }
    }

    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<AppClosing>
    {
    }
}
