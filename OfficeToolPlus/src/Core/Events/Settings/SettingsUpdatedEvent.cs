using Prism.Events;

namespace OfficeToolPlus.Core.Events.Settings
{
    /// <summary>
    /// Published when one kind of setting changed and has to be applied to the window.
    /// </summary>
    public class SettingsUpdatedEvent : PubSubEvent<SettingsKind>
    {
    }

    public enum SettingsKind
    {
        LanguageConfig,

        ThemeConfig,

        WindowConfig,

        BackgroundConfig
    }
}
