// Stand-in for the PCubed client's MelriLor.PCubed.Services.Message names: the recipient types again, as the callers also name them through this namespace.
namespace MelriLor.PCubed.Services.Message
{
    public static class MessageRecipientType
    {
        public const global::MelriLor.PCubed.Message.MessageRecipientType Global = global::MelriLor.PCubed.Message.MessageRecipientType.Global;
        public const global::MelriLor.PCubed.Message.MessageRecipientType User = global::MelriLor.PCubed.Message.MessageRecipientType.User;
        public const global::MelriLor.PCubed.Message.MessageRecipientType ClientOnly = global::MelriLor.PCubed.Message.MessageRecipientType.ClientOnly;
    }
}
