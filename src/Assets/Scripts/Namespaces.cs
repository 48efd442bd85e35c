// Namespaces that files import with `using` but that declare nothing those files need.
// Each holds one empty class so that the namespace exists and the import compiles.

namespace Assets.Shared
{
    // Exists so that `using Assets.Shared;` in RoomUIPurchasedState.cs compiles.
    internal static class SharedNamespaceHolder
    {
    }
}

namespace Clicker.Core.Analytics
{
    // Exists so that `using Clicker.Core.Analytics;` in MonthlyCard.cs compiles.
    internal static class AnalyticsNamespaceHolder
    {
    }
}

namespace Clicker.Core.Raids
{
    // Exists so that `using Clicker.Core.Raids;` in RoomUIPurchasedState.cs compiles.
    internal static class RaidsNamespaceHolder
    {
    }
}

namespace Clicker.UI
{
    // Exists so that `using Clicker.UI;` in ForceUpgradeHandler.cs compiles.
    internal static class UINamespaceHolder
    {
    }
}

namespace Clicker.Utility
{
    // Exists so that `using Clicker.Utility;` in DebugRelicsScreen.cs compiles.
    internal static class UtilityNamespaceHolder
    {
    }
}

namespace DBDefinitions
{
    // Exists so that `using DBDefinitions;` in IVIWheelAnimationController.cs compiles.
    internal static class DBDefinitionsNamespaceHolder
    {
    }
}

namespace DamageNumberUI
{
    // Exists so that `using DamageNumberUI;` in App.cs compiles.
    internal static class DamageNumberUINamespaceHolder
    {
    }
}

namespace MelriLor.Analytics.Service
{
    // Exists so that `using MelriLor.Analytics.Service;` in DKCForcedUpgradeHandler.cs compiles.
    internal static class ServiceNamespaceHolder
    {
    }
}

namespace MelriLor.AppServer
{
    // Exists so that `using MelriLor.AppServer;` in App.cs compiles.
    internal static class AppServerNamespaceHolder
    {
    }
}

namespace MelriLor.Audio
{
    // Exists so that `using MelriLor.Audio;` in OfferCharacterPopulator.cs compiles.
    internal static class AudioNamespaceHolder
    {
    }
}

namespace MelriLor.Bundles
{
    // Exists so that `using MelriLor.Bundles;` in LimitedTimeOfferDisplaySpawner.cs compiles.
    internal static class BundlesNamespaceHolder
    {
    }
}

namespace MelriLor.Cloud
{
    // Exists so that `using MelriLor.Cloud;` in PVPAttackRaidManager.cs compiles.
    internal static class CloudNamespaceHolder
    {
    }
}

namespace MelriLor.CloudConfig
{
    // Exists so that `using MelriLor.CloudConfig;` in PVPAttackRaidManager.cs compiles.
    internal static class CloudConfigNamespaceHolder
    {
    }
}

namespace MelriLor.Compatibility
{
    // Exists so that `using MelriLor.Compatibility;` in PurchaseStats.cs compiles.
    internal static class CompatibilityNamespaceHolder
    {
    }
}

namespace MelriLor.DKCoreService
{
    // Exists so that `using MelriLor.DKCoreService;` in PurchaseStats.cs compiles.
    internal static class DKCoreServiceNamespaceHolder
    {
    }
}

namespace MelriLor.ExistingGame
{
    // Exists so that `using MelriLor.ExistingGame;` in Subscription.cs compiles.
    internal static class ExistingGameNamespaceHolder
    {
    }
}

namespace MelriLor.ExtensionMethods.Collections
{
    // Exists so that `using MelriLor.ExtensionMethods.Collections;` in Audit.cs compiles.
    internal static class CollectionsNamespaceHolder
    {
    }
}

namespace MelriLor.Inventory
{
    // Exists so that `using MelriLor.Inventory;` in NotificationsManager.cs compiles.
    internal static class InventoryNamespaceHolder
    {
    }
}

namespace MelriLor.MasterCustomer
{
    // Exists so that `using MelriLor.MasterCustomer;` in SubscriptionManager.cs compiles.
    internal static class MasterCustomerNamespaceHolder
    {
    }
}

namespace MelriLor.Powerstones
{
    // Exists so that `using MelriLor.Powerstones;` in App.cs compiles.
    internal static class PowerstonesNamespaceHolder
    {
    }
}
