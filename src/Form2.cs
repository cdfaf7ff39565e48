using System.Windows.Forms;

namespace ZenvoRa
{
    // Form1 creates Form2, Form4 and Form5 but never shows them.
    public class Form2 : Form
    {
    }

    public class Form4 : Form
    {
    }

    public class Form5 : Form
    {
    }
}
