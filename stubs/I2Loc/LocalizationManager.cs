// Stand-in for the I2 Localization asset: it holds no language sources here, so no term has a translation.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string GetTranslation(string Term)
        {
            return null;
        }
    }
}
