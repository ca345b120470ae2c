// Stand-in for MessagingCenter of Microsoft.Maui.Controls, which MAUI 10 made internal: messages
// by name from a sender type to the subscribers of that name and type.
namespace Microsoft.Maui.Controls
{
    public static class MessagingCenter
    {
        static readonly List<(WeakReference Subscriber, string Message, Type Sender, Action<object> Callback)> subscriptions = new();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            lock (subscriptions)
                subscriptions.Add((new WeakReference(subscriber), message, typeof(TSender), sender => callback((TSender)sender)));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<Action<object>> callbacks;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                callbacks = subscriptions.Where(s => s.Message == message && s.Sender.IsAssignableFrom(typeof(TSender)))
                    .Select(s => s.Callback).ToList();
            }
            foreach (var callback in callbacks)
                callback(sender);
        }
    }
}
