/*
 * Enables or disables the Collider2D on every direct child at once; grandchildren and children
 * without a Collider2D are left alone.
 */
using UnityEngine;

public class BgGroupColliderStateControl : MonoBehaviour
{
    public void ColliderGroupState(bool state)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<Collider2D>())
            {
                transform.GetChild(i).GetComponent<Collider2D>().enabled = state;
            }
        }
    }
}
