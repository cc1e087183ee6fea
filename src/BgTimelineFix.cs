using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// The animator's controller is detached on enable and restored once, on the first frame the
/// director is not playing.
/// </summary>
public class BgTimelineFix : MonoBehaviour
{
    private bool fix;
    public Animator animator;
    public RuntimeAnimatorController animatorController;
    public PlayableDirector playableDirector; 

    private void OnEnable()
    {
        animatorController = animator.runtimeAnimatorController;
        animator.runtimeAnimatorController = null;
        fix = false;
    }

    // Update is called once per frame
    void Update()
    {
        AnimatorFix();
    }

    public void AnimatorFix()
    {
        // Paused and stopped both count as not playing. If the director is not yet playing on the
        // first Update, the controller is restored at once.
        if(playableDirector.state != PlayState.Playing)
        {
            if (!fix)
            {
                fix = true;
                animator.runtimeAnimatorController = animatorController; 
            }
        }
    }

    public void SetToLoop(bool state)
    {
        if(state)
        {
            playableDirector.extrapolationMode = DirectorWrapMode.Loop;
        }
        else
        {
            playableDirector.extrapolationMode = DirectorWrapMode.None;
        }
    }

    public void SetState(string state)
    {
        // Matching ignores case, and an unrecognised string leaves the mode unchanged.
        switch (state.ToLower())
        {
            case "none":
                playableDirector.extrapolationMode = DirectorWrapMode.None;
                break;
            case "loop":
                playableDirector.extrapolationMode = DirectorWrapMode.Loop;
                break;
            case "hold":
                playableDirector.extrapolationMode = DirectorWrapMode.Hold;
                break;
            default:
                break;
        }
    }
}
