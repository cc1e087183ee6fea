public partial class BgHeap<T> where T : IHeapItem<T> {
	/// <summary>
	/// Sifts the item down: while a child has a higher priority, swaps with the higher of the two
	/// children, mirroring SortUp.
	/// </summary>
	private void SortDown(T item) {
		while(true) {
			int childIndexLeft=item.HeapIndex*2+1;
			int childIndexRight=item.HeapIndex*2+2;
			int swapIndex;

			if(childIndexLeft<currentItemCount) {
				swapIndex=childIndexLeft;
				if(childIndexRight<currentItemCount) {
					if(items[childIndexLeft].CompareTo(items[childIndexRight])<0) {
						swapIndex=childIndexRight;
					}
				}

				if(item.CompareTo(items[swapIndex])<0) {
					Swap(item,items[swapIndex]);
				}
				else {
					return;
				}
			}
			else {
				return;
			}
		}
	}
}
