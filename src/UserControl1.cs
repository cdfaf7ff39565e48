using System;
using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// The HCD-900 menu: the brand page, the grid and the six function pages.
    /// </summary>
    public class UserControl1 : MenuPage
    {
        public event EventHandler ShowPanelRequested1;
        public event EventHandler HidePanelRequested2;
        public event EventHandler ShowPanelRequested3;
        public event EventHandler ShowPanelRequested4;
        public event EventHandler ShowPanelRequested5;
        public event EventHandler ShowPanelRequested6;
        public event EventHandler ShowPanelRequested7;
        public event EventHandler ShowPanelRequested8;

        private static readonly string[][] Texts =
        {
            new string[] { "首頁", "資料", "頻率", "固定碼", "滾動碼", "檢查碼", "再生", "客戶" },
            new string[] { "Home", "Data", "Frequency", "Fixed Code", "Rolling Code", "Check Code", "Create Tx", "Customer" },
            new string[] { "Inicio", "Datos", "Frecuencia", "Código Fijo", "Código Variable", "Verificar Código", "Crear Mando", "Cliente" },
            new string[] { "Início", "Dados", "Frequência", "Código Fixo", "Código Variável", "Verificar Código", "Criar Tx", "Cliente" },
            new string[] { "Accueil", "Données", "Fréquence", "Code Fixe", "Code Tournant", "Vérifier le Code", "Créer Tx", "Client" },
        };

        public UserControl1() : base("HCD-900", 8)
        {
        }

        protected override void OnButton(int n)
        {
            EventHandler[] requested = { ShowPanelRequested1, HidePanelRequested2, ShowPanelRequested3, ShowPanelRequested4,
                ShowPanelRequested5, ShowPanelRequested6, ShowPanelRequested7, ShowPanelRequested8 };
            requested[n - 1]?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerButton1Click()
        {
            buttons[0].PerformClick();
        }

        public void TriggerButton7Click()
        {
            buttons[6].PerformClick();
        }

        public void RefreshMenu()
        {
            MarkPrevious();
        }

        /// <summary>
        /// Enables or disables the menu. The receive threads call it, so it passes to the UI thread.
        /// </summary>
        public void ButtonDo(bool enable)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(ButtonDo), enable);
                return;
            }
            foreach (Button button in buttons)
                button.Enabled = enable;
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
