/*
 * Erases a mask by touch. On contact with an object that has BgCreateMask, the tool stores that
 * object's mask holder and, if the object allows its action, its BgInteractableObject. On each
 * physics step while touching, mask children whose positions lie inside this object's collider
 * bounds are destroyed, with a throttled vacuum sound or a leafblower event chosen by the stored
 * action. Leaving the stored object clears both references, so a new object can be taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BGMaskEraser : MonoBehaviour
{
    /// <summary>
    /// Parent whose children are the mask pieces; set on enter, cleared on exit, and while null the
    /// stay handler does nothing.
    /// </summary>
    GameObject maskHolder;
    public delegate void LeafblowerParticles(bool play);
    public static event LeafblowerParticles OnLeafblowerCollision;
    /// <summary>
    /// True when a new vacuum sound may start; false while one sound and its one-second wait are
    /// running.
    /// </summary>
    private bool playVacuumSound;

    /// <summary>
    /// The object currently worked on: its action gates later enters, its name gates exit, and its
    /// paint color tints the tool.
    /// </summary>
    private BgInteractableObject bioTemp;

    // The sound wait stops with the tool when it is put away, so the flag is set again each time
    // the tool comes back.
    void OnEnable()
    {
        playVacuumSound = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // While locked onto an object, collisions with objects of a different action are ignored.
        // Objects without a BgInteractableObject are ignored as well.
        if (bioTemp != null)
        {
            var bio = collision.gameObject.GetComponent<BgInteractableObject>();
            if (bio == null || bioTemp.action != bio.action)
                return;
        }
        
        Debug.Log("On Collision Enter Eraser " + collision.gameObject.name);
        if (collision.gameObject.GetComponent<BgCreateMask>())
        {
            maskHolder = collision.gameObject.GetComponent<BgCreateMask>().maskHolder;
            if (collision.gameObject.GetComponent<BgInteractableObject>())
            {
                // When the action is not allowed the mask holder is still stored but bioTemp is
                // left as it was, so with no earlier object the stay handler erases nothing.
                if (!collision.gameObject.GetComponent<BgInteractableObject>().allowAction)
                    return;
                else if (collision.gameObject.GetComponent<BgInteractableObject>().allowAction)
                    bioTemp = collision.gameObject.GetComponent<BgInteractableObject>();
            }
            // The tool is tinted only when no child of the mask holder carries a Collider2D; the
            // same test blocks erasing in the stay handler.
            if (!maskHolder.transform.GetComponentInChildren<Collider2D>())
            {
                ColorPaintTool();
            }
        }
    }
    
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (maskHolder == null)
            return;

        if(maskHolder.transform.childCount > 0)
        {
            if(maskHolder.transform.GetComponentInChildren<Collider2D>())
            {
                return;
            }
            else
            {
                for(int i = 0; i < maskHolder.transform.childCount; i++)
                {
                    if (GetComponent<Collider2D>())
                    {
                        // The child's point takes this object's z, so only x and y decide whether
                        // it lies within the collider bounds.
                        if (GetComponent<Collider2D>().bounds.Contains(new Vector3(maskHolder.transform.GetChild(i).position.x, maskHolder.transform.GetChild(i).position.y, transform.position.z)))
                        {
                            if(bioTemp != null)
                            {
                                if (bioTemp.action == InteractableAction.VACUUM)
                                    PlayVacuumSound();
                                if (bioTemp.action == InteractableAction.LEAFBLOWER)
                                    OnLeafblowerCollision?.Invoke(true);

                                Destroy(maskHolder.transform.GetChild(i).gameObject);
                            }
                        }
                    }
                }
            }
        }
    }

    void ColorPaintTool()
    {
        // isColored makes the tint happen once; spine color slots 0 and 1 both get the stored
        // object's paint color.
        if (GetComponent<BG_SpineColorController>() && !GetComponent<BG_SpineColorController>().isColored)
        {
            GetComponent<BG_SpineColorController>().isColored = true;
            GetComponent<BG_SpineColorController>().SetSpineColor(0, bioTemp.paintColor);
            GetComponent<BG_SpineColorController>().SetSpineColor(1, bioTemp.paintColor);
        }
    }

    private void PlayVacuumSound()
    {
        // Only one sound coroutine runs at a time; calls made while the flag is false are dropped.
        if (SoundManager.instance && playVacuumSound)
        {
            playVacuumSound = false;
            StartCoroutine(LatePlayVacuumSound());
        }
    }

    IEnumerator LatePlayVacuumSound()
    {
        Debug.Log("Late play vacuum sound mask eraser");
        if (BgInteractableController.instance.currentTool == CleaningTools.VACUUM)
        {
            SoundItem sound = SoundItem.vaccum_suck_01;

            // The int overload of Random.Range excludes its upper bound, so one of the first three
            // entries is picked.
            if (BgToolsDialog.instance)
                sound = BgToolsDialog.instance.vacuumSounds[Random.Range(0, 3)];

            if (SoundManager.instance)
                SoundManager.instance.PlaySound(sound);

            yield return new WaitForSeconds(1.0f);
        }

        // When the current tool is not the vacuum, the flag returns at once and no sound plays.
        playVacuumSound = true;
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (bioTemp != null)
        {
            var bio = collision.gameObject.GetComponent<BgInteractableObject>();
            // Exit matches by name while enter matches by action, so leaving another object with
            // the same action keeps the lock.
            if (bio == null || bioTemp.name != bio.name)
                return;
        }

        Debug.Log("On Collision Exit Eraser " + collision.gameObject.name);
        maskHolder = null;
        bioTemp = null;
    }
}
