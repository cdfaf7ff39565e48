using System;

namespace ZenvoRa
{
    /// <summary>
    /// The HCD-Lite menu: the brand page, the grid and the frequency page.
    /// </summary>
    public class UserControl2 : MenuPage
    {
        public event EventHandler ShowPanelRequested1;
        public event EventHandler HidePanelRequested2;
        public event EventHandler ShowPanelRequested3;

        private static readonly string[][] Texts =
        {
            new string[] { "首頁", "資料", "頻率" },
            new string[] { "Home", "Data", "Frequency" },
            new string[] { "Inicio", "Datos", "Frecuencia" },
            new string[] { "Início", "Dados", "Frequência" },
            new string[] { "Accueil", "Données", "Fréquence" },
        };

        public UserControl2() : base("HCD-Lite", 3)
        {
        }

        protected override void OnButton(int n)
        {
            EventHandler[] requested = { ShowPanelRequested1, HidePanelRequested2, ShowPanelRequested3 };
            requested[n - 1]?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerButton1Click()
        {
            buttons[0].PerformClick();
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
