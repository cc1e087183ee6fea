/*
 * Moves sprites under one parent so that each lines up with the sprite of the same name under
 * another parent. OnValidate rebuilds both lists from every SpriteRenderer in each hierarchy,
 * inactive ones included, and then calls UpdateGraphics. UpdateGraphics moves each target to the
 * world position of every source whose sprite has the same name. Both lists are replaced on each
 * validation, so entries edited by hand in the Inspector do not last.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GraphicObject {
	public Sprite	GOsprite;
	public Transform	GOtransform;
}

public class BGSetupGraphics : MonoBehaviour {
	
	public GameObject sourceParent;
	public List<GraphicObject>	sourceGraphicObjects;

	[Space(10)]
	public GameObject targetParent;
	public List<GraphicObject>	targetGraphicObjects;
	
	public bool update;
	
	private void OnValidate(){
		sourceGraphicObjects	= new List<GraphicObject>();
		
		// GetComponentsInChildren also returns the parent's own Transform, so a SpriteRenderer on
		// the parent itself is listed too.
		foreach(Transform child in sourceParent.GetComponentsInChildren<Transform>(true))
		{
			if(child.gameObject.GetComponent<SpriteRenderer>()){
				
				
				GraphicObject newGO	= new GraphicObject();
				newGO.GOsprite		= child.gameObject.GetComponent<SpriteRenderer>().sprite;
				newGO.GOtransform	= child.gameObject.transform;
				
				sourceGraphicObjects.Add(newGO);
				
			}
		}

		targetGraphicObjects	= new List<GraphicObject>();
		
		foreach(Transform child in targetParent.GetComponentsInChildren<Transform>(true))
		{
			if(child.gameObject.GetComponent<SpriteRenderer>())
			{
				GraphicObject newGO	= new GraphicObject();
				newGO.GOsprite		= child.gameObject.GetComponent<SpriteRenderer>().sprite;
				newGO.GOtransform	= child.gameObject.transform; 
				
				targetGraphicObjects.Add(newGO);
			}
		}
		
		
		UpdateGraphics();
	}

	public void UpdateGraphics ( ) {
		
		// With either list empty nothing moves, and the nested loops are skipped.
		if(sourceGraphicObjects.Count != 0 && targetGraphicObjects.Count != 0){
			foreach(GraphicObject sGo in sourceGraphicObjects){
				foreach(GraphicObject tGo in targetGraphicObjects){
					// Matching uses the sprite asset name, not the object name. If several sources
					// share a sprite name, each target ends at the position of the last such
					// source in hierarchy order.
					if(tGo.GOsprite.name.Equals(sGo.GOsprite.name)){
						tGo.GOtransform.position	= sGo.GOtransform.position;
					}
				}
			}
		}
	}
}
