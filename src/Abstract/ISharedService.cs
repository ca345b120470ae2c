namespace EvraBex.Abstract
{
    /// <summary>
    /// Values handed from one page or view model to the next.
    /// </summary>
    public interface ISharedService
    {
        void Add(string key, object value);
        object GetValue(string key);
    }

    public class SharedService : ISharedService
    {
        readonly Dictionary<string, object> _values = new();

        public void Add(string key, object value) => _values[key] = value;

        public object GetValue(string key) => _values.TryGetValue(key, out var value) ? value : null;
    }
}
