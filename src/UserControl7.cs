namespace ZenvoRa
{
    /// <summary>
    /// Check code page: it shows what the device sends.
    /// </summary>
    public class UserControl7 : FunctionPage
    {
        private static readonly string[][] Texts =
        {
            new string[] { "檢查碼", "" },
            new string[] { "Check Code", "" },
            new string[] { "Verificar Código", "" },
            new string[] { "Verificar Código", "" },
            new string[] { "Vérifier le Code", "" },
        };

        public UserControl7() : base(false)
        {
        }

        public void Reset()
        {
            ClearData();
        }

        public void UpdateLabelName(int index)
        {
            SetTexts(Texts, index);
        }
    }
}
