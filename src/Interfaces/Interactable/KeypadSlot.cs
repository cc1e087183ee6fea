/*
 * One slot of a keypad: the children of the first child are its symbols, shown one at a time. Each
 * click advances currentIndex with wraparound, rechecks it against correctIndex, asks the parent
 * Keypad to check on a match, and starts a slide animation. animatingIndex trails currentIndex;
 * Update moves the newly shown symbol toward endPos and CheckIfDone hides the previous one and
 * calls Move again, so fast clicks play back step by step until the two indices meet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Interfaces.Interactable
{
    public class KeypadSlot : ClickableObject
    {
        List<GameObject> elements = new List<GameObject>();
        /// <summary>
        /// At -1 no index matches, since currentIndex never goes below zero.
        /// </summary>
        [ReadOnly] public int correctIndex = -1;
        bool correct;
        public string reactionId;
        [ReadOnly] public int currentIndex;
        int animatingIndex;
        public Transform startPos;
        public Transform endPos;
        bool moving;
        public BgEventSystem onClickEvent;
        void Start()
        {
            SetKeypadSlot();
        }

        public bool getCorrect()
        {
            return correct;
        }

        void SetKeypadSlot()
        {
            elements = new List<GameObject>();
            for (int i = 0; i < transform.GetChild(0).childCount; i++)
            {
                elements.Add(transform.GetChild(0).GetChild(i).gameObject);
                // Every symbol is hidden first, then only the first is shown; the first child
                // needs at least one child or elements[0] throws.
                transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }

            elements[0].gameObject.SetActive(true);
        }

        public void CheckIfCorrect()
        {
            correct = currentIndex.Equals(correctIndex);
        }

        public override void InteractableClicked()
        {
            base.InteractableClicked();
            Click();
        }

        public void SetCorrectIndex(int index)
        {
            correctIndex = index;
            CheckIfCorrect();
        }

        void Click()
        {
            // With four symbols, index 3 becomes 4 and wraps to 0.
            currentIndex++;
            onClickEvent.InvokeEvents();
            if (currentIndex >= elements.Count)
            {
                currentIndex = 0;
            }
            CheckIfCorrect();
            if (correct)
            {
                // The parent object must carry a Keypad component.
                transform.parent.GetComponent<Keypad>().Check();
            }
            // While a slide runs, the chain through CheckIfDone picks up the new currentIndex, so
            // no second chain is started.
            if(!moving)
            {
                Move();
            }

            if (reactionId != null)
            {
                ReactionController.instance.InvokeReaction(reactionId);
            }
        }

        void Update()
        {
            if (moving)
            {
                // Moves 13 units per second.
                elements[animatingIndex].transform.position = Vector3.MoveTowards(elements[animatingIndex].transform.position,endPos.position,Time.deltaTime*13);
                if (elements[animatingIndex].transform.position == endPos.position)
                {
                    elements[animatingIndex].transform.position = endPos.position;
                    CheckIfDone();
                    
                }
            }
        }

        void Move()
        {
            if (animatingIndex.Equals(currentIndex))
            {
                moving = false;
                return;
            }

            int lastAnimatingIndex = animatingIndex;
            animatingIndex++;
            if (animatingIndex >= elements.Count)
            {
                animatingIndex = 0;
            }
            elements[animatingIndex].transform.position = startPos.position;
            // The outgoing symbol rides along as a child of the incoming one until CheckIfDone
            // restores it.
            elements[lastAnimatingIndex].transform.parent = elements[animatingIndex].transform;
            elements[animatingIndex].SetActive(true);
            moving = true;
        }

        void CheckIfDone()
        {
            // With three symbols and animatingIndex 0, the outgoing symbol is index 2.
            int last = animatingIndex-1;
            if (last == -1)
            {
                last = elements.Count - 1;
            }else if (animatingIndex >= elements.Count)
            {
                last = 0;
            }

            // Reparents to its grandparent, the container it had before Move nested it.
            elements[last].transform.parent = elements[last].transform.parent.parent.transform;
            elements[last].SetActive(false);
            Move();
        }
    }
}
