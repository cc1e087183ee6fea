public partial class BgHeap<T> where T : IHeapItem<T> {
	/// <summary>
	/// Backing array in slot order; the parent of slot i is at (i-1)/2, and each item's HeapIndex
	/// must always equal its own slot.
	/// </summary>
	T[] items;
	int currentItemCount;

	public BgHeap(int maxHeapSize) {
		items = new T[maxHeapSize];
	}

	/// <summary>
	/// The item is written at the end before SortUp, and the count is raised only afterward; more
	/// than maxHeapSize items overflows the array.
	/// </summary>
	public void Add(T item) {
		item.HeapIndex=currentItemCount;
		items[currentItemCount]=item;
		SortUp(item);
		currentItemCount++;
	}

	/// <summary>
	/// Requires Count &gt; 0. The last item moves to the root and sinks back to its place.
	/// </summary>
	public T RemoveFirst() {
		T first=items[0];
		currentItemCount--;
		items[0]=items[currentItemCount];
		items[0].HeapIndex=0;
		SortDown(items[0]);
		return first;
	}

	/// <summary>
	/// Only moves the item upward, so it suits items whose priority has risen, such as a node whose
	/// cost was lowered.
	/// </summary>
	public void UpdateItem(T item) {
		SortUp(item);
	}

	public int Count {
		get { return currentItemCount; }
	}

	public bool Contains(T item) {
		return Equals(items[item.HeapIndex],item);
	}

	private void SortUp(T item) {
		// Integer division truncates toward zero, so at the root (0-1)/2 is 0. The item is
		// compared with itself, CompareTo gives 0 and the loop stops.
		int parentIndex=(item.HeapIndex-1)/2;
		while(true) {
			T parentItem=items[parentIndex];
			if(item.CompareTo(parentItem)>0) {
				Swap(item,parentItem);
			}
			else {
				break;
			}
			parentIndex=(item.HeapIndex-1)/2;
		}
	}

	/// <summary>
	/// Both array slots and both stored indices are exchanged, so each HeapIndex keeps matching its
	/// slot.
	/// </summary>
	private void Swap(T itemA, T itemB) {
		items[itemA.HeapIndex]=itemB;
		items[itemB.HeapIndex]=itemA;
		int tempIndex=itemA.HeapIndex;
		itemA.HeapIndex=itemB.HeapIndex;
		itemB.HeapIndex=tempIndex;
	}
}
