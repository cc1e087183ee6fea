/*
 * Applies a configured list of Animator parameter values to the Animator on this GameObject. It
 * can apply every entry at once, optionally each time the object is enabled, or apply one entry by
 * index. The Animator is fetched in Start and fetched again on demand in both public apply
 * methods, because OnEnable runs before Start and can fire while the reference is still null. If
 * no Animator is found, an error is logged and nothing is applied.
 */
using UnityEngine;
using MyBox;

public class BgAnimatorParameters : MonoBehaviour
{
    public bool applyAllOnEnable;
    public enum Type
    {
        Int,
        Float,
        Bool,
        Trigger
    }

    [System.Serializable]
    public struct Parameter
    {      
        public Type type;
        public string name;
        /// <summary>
        /// Int and Float entries share this field. Int entries go through Mathf.RoundToInt, which
        /// sends halfway values to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        [ConditionalField("type", false , Type.Int, Type.Float)]
        public float value;
        /// <summary>
        /// For Trigger entries, true sets the trigger and false resets it, so a trigger left
        /// pending can be cleared.
        /// </summary>
        [ConditionalField("type", false, Type.Bool, Type.Trigger)]
        public bool state;
    }

    [Space]
    public Parameter[] parameter;
    Animator animator;


    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void SetStateApplyOnEnable(bool state) 
    {
        applyAllOnEnable = state;
    }

    private void OnEnable()
    {
        if (applyAllOnEnable)
        {
            ApplyAllParameters();
        }
    }

    public void ApplyAllParameters()
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        if (!animator)
        {
            Debug.LogError("BG: THERE IS NO ANIMATOR ON OBJECT " + name);
            return;
        }

        for (int i = 0; i < parameter.Length; i++)
        {
            ApplyParameter(parameter[i]);
        }
    }

    /// <summary>
    /// i indexes parameter directly, so it must be between 0 and parameter.Length - 1.
    /// </summary>
    public void ApplyParameter(int i) 
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        if (!animator)
        {
            Debug.LogError("BG: THERE IS NO ANIMATOR ON OBJECT " + name);
            return;
        }
        ApplyParameter(parameter[i]);
    }

    void ApplyParameter(Parameter p) 
    {
        switch (p.type)
        {
            case Type.Int:
                animator.SetInteger(p.name, Mathf.RoundToInt(p.value));
                break;

            case Type.Float:
                animator.SetFloat(p.name, p.value);
                break;

            case Type.Bool:
                animator.SetBool(p.name, p.state);
                break;

            case Type.Trigger:      
                if (p.state)
                {
                    animator.SetTrigger(p.name);
                }
                else
                {
                    animator.ResetTrigger(p.name);
                }
                break;
        }
    }
}
