// Stand-in for the app store client's store messages (price-change consents, promotions): this store sends none, so there is nothing to process.
namespace MelriLor.Store
{
    public class StoreMessaging
    {
        public void ProcessStoreMessages()
        {
        }
    }
}
