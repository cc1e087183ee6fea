/*
 * Runs an A* search over a list of BgNode objects through one lazily created instance, using
 * straight-line distance for both step cost and estimate. Search state lives on the nodes
 * themselves (gCost, hCost, parent), so every search over the same nodes shares and overwrites it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgPathFinder {
	private static BgPathFinder instance;

	public static BgPathFinder Instance {
		get {
			if(instance==null) {
				instance=new BgPathFinder();
			}
			return instance;
		}
	}

	private BgPathFinder() { }

	/// <summary>
	/// When the target is reached, returns the route from start to target, start excluded. If the
	/// open set empties first, returns the visited nodes in visiting order when fullPath is false,
	/// or an empty list when it is true.
	/// </summary>
	public List<BgNode> FindPath(List<BgNode> nodes, int startNodeIndex, int targetNodeIndex, bool fullPath = false) {
		BgNode startNode=nodes[startNodeIndex];
		BgNode targetNode=nodes[targetNodeIndex];
		List<BgNode> path=new List<BgNode>();

		BgHeap<BgNode> openSet=new BgHeap<BgNode>(nodes.Count);
		HashSet<BgNode> closedSet=new HashSet<BgNode>();
		openSet.Add(startNode);

		while(openSet.Count>0) {
			BgNode currentNode=openSet.RemoveFirst();
			closedSet.Add(currentNode);

			// Locked nodes are closed but never expanded, so no route passes through them, and a
			// locked target is never returned.
			if(currentNode.isLocked) {
				continue;
			}

			if(!fullPath) {
				if(startNode!=currentNode) {
					path.Add(currentNode);
				}
			}

			if(currentNode==targetNode) {
				return RetracePath(startNode,targetNode);
			}

			foreach(BgNode neighbour in currentNode.neighbours) {
				if(closedSet.Contains(neighbour)) {
					continue;
				}

				float newCostToNeigbour=currentNode.gCost+Vector3.Distance(neighbour.Position,currentNode.Position);
				// A neighbour outside the open set takes the new cost whatever its gCost holds,
				// since that value may be left over from an earlier search.
				if(newCostToNeigbour<neighbour.gCost||!openSet.Contains(neighbour)) {
					neighbour.gCost=newCostToNeigbour;
					// The estimate is measured toward the target.
					neighbour.hCost=Vector3.Distance(neighbour.Position,targetNode.Position);
					neighbour.parent=currentNode;

					if(!openSet.Contains(neighbour))
						openSet.Add(neighbour);
					else
						openSet.UpdateItem(neighbour);
				}
			}
		}

		return path;
	}

	private List<BgNode> RetracePath(BgNode start, BgNode end) {
		List<BgNode> path=new List<BgNode>();
		BgNode currentNode=end;

		// Follows parent links back from the end and stops before the start. For example, with
		// links A->B->C and start A, it collects [C, B] and then reverses them to [B, C].
		while(currentNode!=start) {
			path.Add(currentNode);
			currentNode=currentNode.parent;
		}

		path.Reverse();

		return path;
	}
}
