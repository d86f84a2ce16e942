/*
 * Plays the stone tablet's collapse: EventStart turns off the input's collider and plays both
 * alpha tweens. When the debris tween ends, the stored callback runs and then the input object is
 * hidden; SetTweenFinishedEvent must come first for that hook to exist.
 */
using UnityEngine;

namespace EscapeSystem.StoneInput
{
    public class ObjStoneInput : MonoBehaviour
    {
        [SerializeField]
        TweenAlpha input;
        [SerializeField]
        TweenAlpha debris;
        System.Action endevent;

        public void SetTweenFinishedEvent(System.Action callback)
        {
            endevent = callback;
            debris.SetOnFinished(TweenFinished);
        }
        void TweenFinished()
        {
            if(endevent != null)
                endevent();
            input.SetActive(false);
        }

        public void EventStart()
        {
            AudioController.Play("入力石碑_崩壊");
            input.GetCollider2D().enabled = false;
            input.Play();
            debris.Play();
        }
    }
}
