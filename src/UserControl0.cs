using System;

namespace ZenvoRa
{
    /// <summary>
    /// The menu while no device is connected: the brand page and the grid.
    /// </summary>
    public class UserControl0 : MenuPage
    {
        public event EventHandler ShowPanelRequested1;
        public event EventHandler ShowPanelRequested2;

        private static readonly string[][] Texts =
        {
            new string[] { "首頁", "資料" },
            new string[] { "Home", "Data" },
            new string[] { "Inicio", "Datos" },
            new string[] { "Início", "Dados" },
            new string[] { "Accueil", "Données" },
        };

        public UserControl0() : base("Fenlavia", 2)
        {
        }

        protected override void OnButton(int n)
        {
            if (n == 1)
                ShowPanelRequested1?.Invoke(this, EventArgs.Empty);
            else
                ShowPanelRequested2?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
