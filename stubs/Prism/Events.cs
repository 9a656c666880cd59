// Stand-in for Prism.Core (namespace Prism.Events): events that reach their subscribers on the
// publisher's thread.
namespace Prism.Events;

public interface IEventAggregator
{
    TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
}

public abstract class EventBase
{
}

public class PubSubEvent<TPayload> : EventBase
{
    private readonly List<Action<TPayload>> _subscribers = new();

    public void Subscribe(Action<TPayload> action)
    {
        // Holds the action strongly, unlike Prism, whose default subscription keeps only a weak
        // reference to its target.
        lock (_subscribers) _subscribers.Add(action);
    }

    public void Publish(TPayload payload)
    {
        Action<TPayload>[] subscribers;
        lock (_subscribers) subscribers = _subscribers.ToArray();
        foreach (var subscriber in subscribers) subscriber(payload);
    }
}

public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> _events = new();

    public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEvent), out var found)) _events[typeof(TEvent)] = found = new TEvent();
            return (TEvent)found;
        }
    }
}
