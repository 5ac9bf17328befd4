using System.Collections.Generic;

namespace ScanCanvas.Collections
{
    /// <summary>
    /// A list whose Add puts new items first in Stack order and last otherwise.
    /// </summary>
    public class Collections<T>
    {
        private readonly CollectionOrder order;

        public IList<T> Items { get; } = new List<T>();

        public Collections(CollectionOrder order)
        {
            this.order = order;
        }

        public int Count => Items.Count;

        public T this[int index] => Items[index];

        public int IndexOf(T item) => Items.IndexOf(item);

        public int Add(T item)
        {
            if (order == CollectionOrder.Stack)
            {
                Items.Insert(0, item);
                return 0;
            }
            Items.Add(item);
            return Items.Count - 1;
        }

        public bool Remove(T item) => Items.Remove(item);

        /// <summary>
        /// Removes the items with this Id.
        /// </summary>
        public void Remove(int id)
        {
            ((List<T>)Items).RemoveAll(i => (i as IFigure)?.Id == id || (i as IScanCanvasObject)?.Id == id);
        }

        public void Clear() => Items.Clear();
    }
}
