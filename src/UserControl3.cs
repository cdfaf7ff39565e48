namespace ZenvoRa
{
    /// <summary>
    /// The Fenlavia home page.
    /// </summary>
    public class UserControl3 : BrandPage
    {
        public UserControl3() : base("Fenlavia")
        {
        }
    }
}
