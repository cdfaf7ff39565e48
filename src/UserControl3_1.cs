namespace ZenvoRa
{
    /// <summary>
    /// The Fenlavia Spain home page.
    /// </summary>
    public class UserControl3_1 : BrandPage
    {
        public UserControl3_1() : base("Fenlavia Spain")
        {
        }
    }
}
