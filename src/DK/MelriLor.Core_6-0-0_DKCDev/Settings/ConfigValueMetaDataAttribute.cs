using System;

namespace MelriLor.Core.Settings
{
    /// <summary>
    /// Names, per provider, the config key a settings field is filled from (one attribute per provider).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ConfigValueMetaDataAttribute : Attribute
    {
        private readonly string m_provider;
        private readonly string m_configKey;

        public ConfigValueMetaDataAttribute(string provider, string configKey)
        {
            m_provider = provider;
            m_configKey = configKey;
        }
    }
}
