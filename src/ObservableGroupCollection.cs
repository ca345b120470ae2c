/*
 * Wraps one LINQ grouping as an observable list, keeping the group's key and first element fixed
 * from construction.
 */
using System.Collections.ObjectModel;
using System.Linq;

public class ObservableGroupCollection<S, T> : ObservableCollection<T>
{
    private readonly S _key;
    private readonly T _Don;

    public ObservableGroupCollection(IGrouping<S, T> group) : base(group)
    {
        _key = group.Key;
        // First throws on an empty group, and later edits to the collection leave this value
        // unchanged.
        _Don = group.First()!;
    }

    public S Key => _key;

    public T Don => _Don;
}
