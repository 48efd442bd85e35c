namespace Clicker.Core
{
    public class CurrencyGeneratorLevelDatabase : Database<CurrencyGeneratorLevelDefinition>
    {
        public const string ResourcesDataFile = "Data/CurrencyGeneratorLevelDatabase";
    }
}
