/*
 * Drives the escape door's open and half-open animations and the move to the stage-clear screen.
 * Init must run first: it reads the clear-animation flag and a fade-time range from prefs, finds
 * the door's Animator and collider, and hooks the animation events. With an Animator, the end of
 * the open animation calls AnimationEnd, which either fades the camera in first or shows stage
 * clear at once. Without one, every play request starts the stage-clear UI's own fade instead, and
 * its callback reaches the same three stage-clear steps. The end of the half-open animation sets
 * the flag that HalfOpenWait checks.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

namespace EscapeSystem.ObjReference
{
    public class EscapeDoor : MonoBehaviour, ObjReferenceInterface.IReference
    {
        BaseGameManager manager;
        Animator anima;

        BoxCollider2D coll2d;
        public bool IsColl2D
        {
            get { return coll2d != null && coll2d.enabled; }
            set
            {
                if (coll2d != null)
                    coll2d.enabled = value;
            }
        }

        AddEventDelegate addevent;
        AddEventSystem halfopenevent;
        System.Action halfanimaend;

        /// <summary>
        /// Set only by HalfOpenFinish; until then HalfOpenWait does nothing.
        /// </summary>
        bool ishalfopen;

        float fadetime;
        bool clearanima;

        public void Init(BaseGameManager _manager)
        {
            // Only the exact value "on" turns the camera fade on; a missing pref gives "off".
            clearanima = PlayerPrefs.GetString("clearanima", "off") == "on";
            {
                // The pref holds "min,max" seconds, read with a dot as the decimal point whatever the
                // device's locale. A value without a comma throws on index 1, and parts that fail to
                // parse stay 0.
                string setting = PlayerPrefs.GetString("fadetime", "2.8,3.0");
                float mintime = 0f, maxtime = 0f;
                float.TryParse(setting.Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out mintime);
                float.TryParse(setting.Split(',')[1], NumberStyles.Float, CultureInfo.InvariantCulture, out maxtime);
                // Chosen once per Init; the default "2.8,3.0" gives a value such as 2.93 seconds.
                fadetime = UnityEngine.Random.Range(mintime, maxtime);
            }
            manager = _manager;
            // Both the Animator and the collider are looked up on the same named door object.
            anima = manager.GetBgObj.GetBgObjEventComponent<Animator>("空の門", "脱出ドア");
            coll2d = manager.GetBgObj.GetBgObjEventComponent<BoxCollider2D>("空の門", "脱出ドア");
            // With no Animator, the stage-clear UI gets the fade time and ClearButtonAnimaEnd up
            // front, since no animation events will arrive.
            if (anima != null)
            {
                addevent = anima.GetComponent<AddEventDelegate>();
                if (addevent != null)
                    addevent.AddEvent(AnimationEnd);
                halfopenevent = anima.GetComponent<AddEventSystem>();
                if (halfopenevent != null)
                    halfopenevent.AddEvent(HalfOpenFinish);
            }
            else
                manager.GetUIManager.GetStageClear.FadeInit(fadetime, ClearButtonAnimaEnd);
        }

        public void UpShow(string upobjtag)
        {
        }

        public void UpClose(string upobjtag)
        {
        }

        public void UpAllClose(string upobjtag)
        {
        }

        public void Open(bool isfirst = true)
        {
            // With isfirst false the open animation plays from part-way through.
            AnimationPlay(isfirst ? "ドア開く" : "途中からドア開く");
        }
        
        /// <summary>
        /// The callback is stored after the play call and runs when the half-open animation event
        /// reaches HalfOpenFinish; with no Animator the fade starts instead, and this class never
        /// calls it.
        /// </summary>
        public void SetHalfOpen(System.Action finished)
        {
            AnimationPlay("半開き");
            halfanimaend = finished;
        }
        void AnimationEnd()
        {
            // Both conditions are needed: a fade time of zero, as from the pref "0,0", skips the
            // fade even with the flag on.
            if (fadetime > 0f && clearanima)
                StartCoroutine(IFade());
            else
            {
                manager.GetBgObj.ActiveStage("ステージクリア", "ステージクリア");
                manager.GetUIManager.GetUICamera.cachedCamera.enabled = true;
                manager.GetUIManager.GetStageClear.EventStart();
            }
        }
        public void HalfOpenWait()
        {
            // Does nothing while the door is inactive in the hierarchy or before the half-open
            // animation has finished once.
            if (ishalfopen && gameObject.activeInHierarchy)
                AnimationPlay("半開き(待機)");
        }
        void HalfOpenFinish()
        {
            ishalfopen = true;
            if (halfanimaend != null)
                halfanimaend();
        }

        IEnumerator IFade()
        {
            // Hides the loading text, waits for the fade-in, then runs the same three steps as the
            // no-fade branch.
            CameraFade.IsLoadingTextShow = false;
            yield return CameraFade.Start(CameraFade.Mode.In, fadetime);
            manager.GetBgObj.ActiveStage("ステージクリア", "ステージクリア");
            manager.GetUIManager.GetUICamera.cachedCamera.enabled = true;
            manager.GetUIManager.GetStageClear.EventStart();
        }

        private void AnimationPlay(string animatag)
        {
            if (anima != null)
                anima.Play(animatag);
            else
                manager.GetUIManager.GetStageClear.FadeStart();
        }
        void ClearButtonAnimaEnd()
        {
            manager.GetBgObj.ActiveStage("ステージクリア", "ステージクリア");
            manager.GetUIManager.GetUICamera.cachedCamera.enabled = true;
            manager.GetUIManager.GetStageClear.EventStart();
        }
    }
}
