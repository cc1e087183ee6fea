/*
 * Gives a sprite object button-like visuals through Unity's OnMouse callbacks, which need a
 * collider on it. Two flags track state: click means the press began on this object, and overSp
 * means the cursor is over it. Each callback picks the normal, pressed or over sprite and color
 * and passes them through SetSprite, which changes nothing when dontChangeSprite is set. With
 * useAdditive, Awake builds a child overlay renderer that shows only while hovering and not
 * pressed. Entering and leaving also invoke the optional BgEventSystem events.
 */
using UnityEngine;
using MyBox;

public class BgSpriteButton : MonoBehaviour {
	public bool useOwnSpriteRenderer = true;
	[ConditionalField("useOwnSpriteRenderer", false, false)]
	public SpriteRenderer		spriteRenderer;
	public bool 				dontShow;
	public bool dontChangeSprite;
	[ConditionalField("dontChangeSprite", false, false), Space, Tooltip("Change on mouse up exit or on enable, null will change sprite")] public Sprite		normalSprite;
	[ConditionalField("dontChangeSprite", false, false)] public Color normalSpriteColor = Color.white;
	[ConditionalField("dontChangeSprite", false, false), Space, Tooltip("Change on mouse pressed, null will change sprite")] public Sprite		pressedSprite;
	[ConditionalField("dontChangeSprite", false, false)] public Color pressedSpriteColor = Color.white;
	[ConditionalField("dontChangeSprite", false, false), Space, Tooltip("Change on mouse enter, null wont change sprite")] public Sprite		overSprite;
	[ConditionalField("dontChangeSprite", false, false)] public Color overSpriteColor = Color.white;

	[Space]
	public bool useAdditive;
	[ConditionalField("useAdditive", false, true)] public bool skipAddingZoomZoneMaterial = true;
	[ConditionalField("useAdditive", false, true)] public Material additiveMaterial;
	[ConditionalField("useAdditive", false, true)] public Sprite additiveSprite;
	[ConditionalField("useAdditive", false, true)] public Color addittiveColor = Color.white;

	[Header("Events")]
	public BgEventSystem		onMouseEnter;
	public BgEventSystem		onMouseExit;

	/// <summary>
	/// Created only in Awake when useAdditive is set, so each access below is guarded by
	/// useAdditive.
	/// </summary>
	SpriteRenderer additiveRenderer;
	
	bool click;
	bool overSp;
	
	void Awake ( ) {
		
		if(spriteRenderer == null){
			spriteRenderer	= this.GetComponent<SpriteRenderer>();
		}
		
		if(useAdditive){
			// The overlay is a new child named after this object. It uses the same sorting layer,
			// one sorting order higher, with zero local offset and unit scale, and starts hidden.
			additiveRenderer = new GameObject(this.name + "_additive").AddComponent<SpriteRenderer>();
			if(skipAddingZoomZoneMaterial){
				var skip = additiveRenderer.gameObject.AddComponent<SkipAddingZoomZoneMaterial>();
				skip.onOpen = new UnityEngine.Events.UnityEvent();
				skip.onClose = new UnityEngine.Events.UnityEvent();
			}
			additiveRenderer.sortingLayerID = spriteRenderer.sortingLayerID;
			additiveRenderer.material 		= additiveMaterial;
			additiveRenderer.sprite 		= additiveSprite;
			additiveRenderer.sortingOrder 	= spriteRenderer.sortingOrder + 1;
			additiveRenderer.enabled		= false;
			additiveRenderer.transform.parent = this.transform;
			additiveRenderer.transform.localPosition 	= Vector3.zero;
			additiveRenderer.color 			= addittiveColor;
			additiveRenderer.transform.localScale     = new Vector3(1, 1, 1);
		}
		
		if(spriteRenderer == null){
			Debug.LogError("BG: There is no sprite renderer component!");
		}
	}

	void OnEnable ( ) {
		// With dontShow, enabling skips the reset, so the flags and sprite stay as they were.
		if(dontShow){
			return;
		}
		click		= false;
		overSp		= false;
		if(useAdditive){
			additiveRenderer.enabled = false;
		}
		// A null normalSprite clears the renderer's sprite, as its tooltip says.
		SetSprite(normalSprite, normalSpriteColor);
	}
	
	public void OnMouseDown( ){
		click		= true;
		if(useAdditive){
			additiveRenderer.enabled = false;
		}
		SetSprite(pressedSprite, pressedSpriteColor);
	}
	
	void  OnMouseUp ( ) {
		
		//	Since it can be done by moving the cursor from one button to the onMouseDown of the target, a check is required for the initial input before continuing with the actual code
		if(!click){
			return;
		}
		
		if(!overSp){
			if(useAdditive){
				additiveRenderer.enabled = false;
			}
			SetSprite(normalSprite, normalSpriteColor);
		}
			
		else{
			if(useAdditive){
				additiveRenderer.enabled = true;
			}
			// With no overSprite the button returns to normalSprite but keeps overSpriteColor
			// while hovered.
			if(overSprite != null){
				SetSprite(overSprite, overSpriteColor);
			}else{
				SetSprite(normalSprite, overSpriteColor);
			}
		}

		click		= false;
	}

	void OnMouseEnter ( ) {
		// While pressed, entering neither raises onMouseEnter nor sets overSp, so the pressed look
		// stays.
		if(click){
            return;
        }
		if(onMouseEnter != null){			
			onMouseEnter.InvokeEvents();
		}
		if(useAdditive){
			additiveRenderer.enabled = true;
		}
		overSp		= true;
		
		// A null overSprite leaves the current sprite and color unchanged on hover.
		if(overSprite != null){
			SetSprite(overSprite, overSpriteColor);
		}
	}
	
	void  OnMouseExit () {
		if(onMouseExit != null){			
			onMouseExit.InvokeEvents();
		}

		// Clearing click here means that releasing after dragging off the button is ignored by
		// OnMouseUp.
		click		= false;
		overSp		= false;
		if(useAdditive){
			additiveRenderer.enabled = false;
		}
		SetSprite(normalSprite, normalSpriteColor);
	}
	
	void SetSprite(Sprite sprite, Color spriteColor)
	{
		if(dontChangeSprite){
			return;
		}
		
		spriteRenderer.sprite   = sprite;
		spriteRenderer.color    = spriteColor;
	}
}
