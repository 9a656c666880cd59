using Prism.Events;

namespace OfficeToolPlus.Core.Events.PopMessage
{
    /// <summary>
    /// A message for the user that pops up without stopping the caller.
    /// </summary>
    public class PopMessageSentEvent : PubSubEvent<PopMessage>
    {
    }

    public class PopMessage
    {
        public string Caption { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

        public PopMessageIcon MessageKind { get; set; }
    }

    public enum PopMessageIcon
    {
        Information,

        Error
    }
}
