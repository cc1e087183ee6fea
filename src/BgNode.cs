/*
 * Holds one point of a graph: its position, links to neighbours, and the costs and parent link
 * that a search writes onto it. It orders itself for BgHeap so that the lowest total cost, then
 * the lowest estimate, rises to the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgNode : IHeapItem<BgNode> {
	public Vector3 Position { get; private set; }
	public Transform PositionTransform { get; private set; }
	public int Index { get; set; }
	public float gCost;
	public float hCost;
	public BgNode parent;
	public List<BgNode> neighbours;
	public bool isLocked;

	public BgNode(Vector3 pos) {
		Position = pos;
		neighbours = new List<BgNode>();
	}

	public BgNode(Transform tPos, Vector3 pos) {
		PositionTransform = tPos;
		Position = pos;
		neighbours = new List<BgNode>();
	}

	private int heapIndex;

	public int HeapIndex {
		get { return heapIndex; }
		set { heapIndex=value; }
	}

	/// <summary>
	/// The result is negated so cheaper nodes compare greater. For example, FCost 5 against 7 gives
	/// -1, negated to 1, so the 5-cost node rises in the heap.
	/// </summary>
	public int CompareTo(BgNode other) {
		int compare=FCost.CompareTo(other.FCost);
		if(compare==0) {
			compare=hCost.CompareTo(other.hCost);
		}
		return -compare;
	}

	public float FCost {
		get { return gCost+hCost; }
	}
}
