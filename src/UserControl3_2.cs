namespace ZenvoRa
{
    /// <summary>
    /// The Taiwan home page.
    /// </summary>
    public class UserControl3_2 : BrandPage
    {
        public UserControl3_2() : base("Taiwan")
        {
        }
    }
}
