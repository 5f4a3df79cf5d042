using System.Collections;

namespace WebMUD.Core.Shared;

/// <summary>
/// A list bounded to its capacity (the oldest items drop off as new ones are added), safe to add
/// to from one thread while another enumerates it.
/// </summary>
public class WebMUDList<T> : IEnumerable<T>
{
    private readonly List<T> items;
    private readonly int capacity;

    public WebMUDList(int capacity)
    {
        this.capacity = capacity;
        items = new List<T>(capacity);
    }

    public void Add(T item)
    {
        lock (items)
        {
            if (items.Count >= capacity)
                items.RemoveAt(0);
            items.Add(item);
        }
    }

    /// <summary>Removes up to <paramref name="maxItems" /> matching items, oldest first; returns how many.</summary>
    public int RemoveItemsFromList(int maxItems, Func<T, bool> match)
    {
        lock (items)
        {
            var removed = 0;
            for (var i = 0; i < items.Count && removed < maxItems;)
            {
                if (match(items[i]))
                {
                    items.RemoveAt(i);
                    removed++;
                }
                else
                {
                    i++;
                }
            }

            return removed;
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (items)
            return items.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
