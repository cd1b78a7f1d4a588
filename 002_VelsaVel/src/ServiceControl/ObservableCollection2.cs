/*
 * Keeps a relative-time refresh running on each item that implements IUpdatingRelativeTime only
 * while the item is in the list. Inserting, setting or bulk-adding an item starts its refresh, and
 * removing, replacing or clearing stops it. AddRange writes straight into Items and then raises
 * one Reset instead of a notification per item, so it has to start the new items itself. The flag
 * set in the constructor is checked by every hook, so for other element types no per-item work is
 * done.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using VelsaVel.Services.WindowsEventLog;

namespace VelsaVel.ServiceControl;

public sealed class ObservableCollection2<T> : ObservableCollection<T>
{
    /// <summary>
    /// Fixed per closed type: true when T is the interface itself or a type assignable to it.
    /// </summary>
    private readonly bool isIUpdatingRelativeTime;

    public ObservableCollection2()
    {
        isIUpdatingRelativeTime = typeof(IUpdatingRelativeTime).IsAssignableFrom(typeof(T));
    }

    public void AddRange(IEnumerable<T> range)
    {
        if (range == null)
        {
            throw new ArgumentNullException(nameof(range));
        }

        // The count before adding marks where the new items begin: with 3 items and 2 added,
        // StartRange(3, 5) starts indices 3 and 4.
        var startCount = Items.Count;
        foreach (var item in range)
        {
            // Adding to Items skips InsertItem, so no per-item event is raised and no refresh is
            // started here.
            Items.Add(item);
        }

        var count = Items.Count;
        // An empty range changes nothing, so no events are raised.
        if (startCount == count)
        {
            return;
        }

        OnPropertyChanged(new PropertyChangedEventArgs(PropertyNames.Count));
        OnPropertyChanged(new PropertyChangedEventArgs(PropertyNames.Items));
        // One Reset makes listeners re-read the whole list, covering every item added above.
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        StartRange(startCount, count);
    }

    /// <summary>
    /// Order matters: old items are stopped before the clear, and the new items are started by
    /// AddRange and then by StartAll.
    /// </summary>
    public void Reset(IEnumerable<T> newItems)
    {
        if (newItems == null)
        {
            throw new ArgumentNullException(nameof(newItems));
        }

        StopAll();
        ClearItems();
        AddRange(newItems);
        StartAll();
    }

    /// <summary>
    /// The upper bound is exclusive, and the range is expected to lie within Items.
    /// </summary>
    private void StartRange(int fromIndex, int toIndexExcl)
    {
        if (!isIUpdatingRelativeTime)
        {
            return;
        }

        for (var i = fromIndex; i < toIndexExcl; ++i)
        {
            if (Items[i] is IUpdatingRelativeTime d)
            {
                d.EnsureDateTimeAgoRefresh(default);
            }
        }
    }

    private void StartAll()
    {
        if (!isIUpdatingRelativeTime)
        {
            return;
        }

        foreach (var item in Items)
        {
            if (item is IUpdatingRelativeTime d)
            {
                d.EnsureDateTimeAgoRefresh(default);
            }
        }
    }

    private void StopAll()
    {
        if (!isIUpdatingRelativeTime)
        {
            return;
        }

        foreach (var item in Items)
        {
            if (item is IUpdatingRelativeTime d)
            {
                d.StopDateTimeAgoRefresh();
            }
        }
    }

    /// <summary>
    /// Items are stopped while they are still in the list, because the base call empties it and
    /// raises Reset.
    /// </summary>
    protected override void ClearItems()
    {
        StopAll();
        base.ClearItems();
    }

    /// <summary>
    /// The item is started before the base call inserts it and raises the Add notification.
    /// </summary>
    protected override void InsertItem(int index, T item)
    {
        if (isIUpdatingRelativeTime && item is IUpdatingRelativeTime d)
        {
            d.EnsureDateTimeAgoRefresh(default);
        }

        base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        // The item is read before removal because it can no longer be reached by index afterwards.
        var item = this[index];
        if (isIUpdatingRelativeTime && item is IUpdatingRelativeTime idt)
        {
            idt.StopDateTimeAgoRefresh();
        }

        base.RemoveItem(index);
    }

    protected override void SetItem(int index, T item)
    {
        if (isIUpdatingRelativeTime)
        {
            SetItem2(index, item);
            return;
        }

        base.SetItem(index, item);
    }

    private void SetItem2(int index, T item)
    {
        // The replaced item is stopped first, then the new one is started after the base call has
        // raised Replace.
        if (index < Items.Count && this[index] is IUpdatingRelativeTime old)
        {
            old.StopDateTimeAgoRefresh();
        }

        base.SetItem(index, item);

        if (item is IUpdatingRelativeTime nw)
        {
            nw.EnsureDateTimeAgoRefresh(default);
        }
    }

    /// <summary>
    /// "Count" and "Item[]" are the property names raised by ObservableCollection, and WPF bindings
    /// to the indexer listen for "Item[]".
    /// </summary>
    public static class PropertyNames
    {
        [SuppressMessage("ReSharper", "MemberHidesStaticFromOuterClass")]
        public const string Count = nameof(Count);

        [SuppressMessage("ReSharper", "MemberHidesStaticFromOuterClass")]
        public const string Items = "Item[]";
    }
}
