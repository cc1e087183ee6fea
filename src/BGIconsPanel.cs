/*
 * Places named icons into four screen-edge slots with fixed capacities by activating one of four
 * per-side GameObjects that an IconInfo holds. ShowIcon tries the preferred side through
 * CheckIfPrefferedSideAvailable, otherwise falls back through the other sides, and increments that
 * side's counter. HideIcon deactivates the icon's current side and decrements the same counter.
 * The counters and each entry's iconCurrentSide stay in step only when icons are shown and hidden
 * through these two methods. Instance points at the panel most recently awakened or enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class BGIconsPanel : MonoBehaviour
{
    public static BGIconsPanel Instance;
    public List<IconInfo> icons;

    /// <summary>
    /// Capacities are 2 on the left, 3 on the right, 7 at the bottom and 3 at the top.
    /// </summary>
    int maxSpacesLeft = 2;
    int maxSpacesRight = 3;
    int maxSpacesBottom = 7;
    int maxSpacesTop = 3;

    /// <summary>
    /// Serialized so the Inspector shows current occupancy; each counter rises in ShowIcon and
    /// falls in HideIcon.
    /// </summary>
    [SerializeField]int takenSpacesLeft;
    [SerializeField]int takenSpacesRight;
    [SerializeField]int takenSpacesBottom;
    [SerializeField]int takenSpacesTop;

    private void Awake()
    {
        Instance = this;
    }
    private void OnEnable()
    {
        Instance = this;
    }

    public void ShowIcon(IconName icon)
    {
        IconInfo info = null;
        // The loop has no break, so with duplicate names the last entry wins; an unknown name
        // leaves info null and nothing is shown.
        for (int i = 0; i < icons.Count; i++)
        {
            if (icon == icons[i].iconName)
            {
                info = icons[i];
            }
        }

        if (info != null)
        {
            // An icon that already has a side is left alone, so showing it twice takes no second
            // slot.
            if (info.iconCurrentSide == null)
            {
                if (CheckIfPrefferedSideAvailable(info))
                {
                    // The preferred side has room here, so exactly one of these four checks
                    // matches and one slot is taken.
                    if (info.iconPrefferedSide == IconSide.RIGHT)
                    {
                        info.iconGORight.SetActive(true);
                        info.iconCurrentSide = IconSide.RIGHT;
                        takenSpacesRight++;
                    }


                    if (info.iconPrefferedSide == IconSide.LEFT)
                    {
                        info.iconGOLeft.SetActive(true);
                        info.iconCurrentSide = IconSide.LEFT;
                        takenSpacesLeft++;
                    }

                    if (info.iconPrefferedSide == IconSide.BOTTOM)
                    {
                        info.iconGOBottom.SetActive(true);
                        info.iconCurrentSide = IconSide.BOTTOM;
                        takenSpacesBottom++;
                    }

                    if (info.iconPrefferedSide == IconSide.TOP)
                    {
                        info.iconGOTop.SetActive(true);
                        info.iconCurrentSide = IconSide.TOP;
                        takenSpacesTop++;
                    }

                }
                else
                {
                    // Fallback tries right, left, bottom, then top, skipping the preferred side,
                    // and stops at the first side with room. Example: an icon preferring LEFT,
                    // with both left slots taken and 1 of 3 right slots used, is placed on the
                    // right.
                    if (info.iconPrefferedSide != IconSide.RIGHT)
                    {
                        if (takenSpacesRight < maxSpacesRight)
                        {
                            info.iconGORight.SetActive(true);
                            info.iconCurrentSide = IconSide.RIGHT;
                            takenSpacesRight++;
                            return;
                        }
                    }

                    if (info.iconPrefferedSide != IconSide.LEFT)
                    {
                        if (takenSpacesLeft < maxSpacesLeft)
                        {
                            info.iconGOLeft.SetActive(true);
                            info.iconCurrentSide = IconSide.LEFT;
                            takenSpacesLeft++;
                            return;
                        }
                    }

                    if (info.iconPrefferedSide != IconSide.BOTTOM)
                    {
                        if (takenSpacesBottom < maxSpacesBottom)
                        {
                            info.iconGOBottom.SetActive(true);
                            info.iconCurrentSide = IconSide.BOTTOM;
                            takenSpacesBottom++;
                            return;
                        }
                    }

                    // If top is also full, the icon stays hidden with no side set.
                    if (info.iconCurrentSide != IconSide.TOP)
                    {
                        if (takenSpacesTop < maxSpacesTop)
                        {
                            info.iconGOTop.SetActive(true);
                            info.iconCurrentSide = IconSide.TOP;
                            takenSpacesTop++;
                        }
                    }
                }
            }
        }
    }

    public void HideIcon(IconName icon)
    {
        IconInfo info = null;
        for (int i = 0; i < icons.Count; i++)
        {
            if (icon == icons[i].iconName)
            {
                info = icons[i];
            }
        }

        // A hidden icon matches no branch, so no counter changes.
        if (info.iconCurrentSide == IconSide.RIGHT)
        {
            info.iconGORight.SetActive(false);
            info.iconCurrentSide = null;
            takenSpacesRight--;
        }

        else if (info.iconCurrentSide == IconSide.LEFT)
        {
            info.iconGOLeft.SetActive(false);
            info.iconCurrentSide = null;
            takenSpacesLeft--;
        }

        else if (info.iconCurrentSide == IconSide.BOTTOM)
        {
            info.iconGOBottom.SetActive(false);
            info.iconCurrentSide = null;
            takenSpacesBottom--;
        }

        else if (info.iconCurrentSide == IconSide.TOP)
        {
            info.iconGOTop.SetActive(false);
            info.iconCurrentSide = null;
            takenSpacesTop--;
        }
    }

    /// <summary>
    /// Returns true when the preferred side's counter is below its capacity, e.g. right with 2 of 3
    /// taken; any other side value gives false.
    /// </summary>
    public bool CheckIfPrefferedSideAvailable(IconInfo icon)
    {
        if (icon.iconPrefferedSide == IconSide.RIGHT)
        {
            if (takenSpacesRight < maxSpacesRight) { return true; }
            else { return false; }
        }
        else if (icon.iconPrefferedSide == IconSide.LEFT)
        {
            if (takenSpacesLeft < maxSpacesLeft) { return true; }
            else { return false; }
        }
        else if (icon.iconPrefferedSide == IconSide.BOTTOM)
        {
            if (takenSpacesBottom < maxSpacesBottom) { return true; }
            else { return false; }
        }
        else if (icon.iconPrefferedSide == IconSide.TOP)
        {
            if (takenSpacesTop < maxSpacesTop) { return true; }
            else { return false; }
        }

        return false;
    }
}


/// <summary>
/// One icon's entry: a GameObject per side, a lookup name, the side tried first, and a current side
/// that is null while the icon is not placed.
/// </summary>
[System.Serializable]
public class IconInfo
{
    public GameObject iconGORight;
    public GameObject iconGOLeft;
    public GameObject iconGOBottom;
    public GameObject iconGOTop;
    public IconName iconName;
    public IconSide iconPrefferedSide;
    public IconSide? iconCurrentSide;
}
