namespace Clicker.Core
{
    public class CurrencyGeneratorGroupDatabase : Database<CurrencyGeneratorGroupDefinition>
    {
        public const string ResourcesDataFile = "Data/CurrencyGeneratorGroupDatabase";
    }
}
