/*
 * Connects each shared scene object to the game manager. Init stores the BaseGameManager and
 * registers handlers under CommonObjNames keys, so Init must run before any other member, because
 * every handler reads the stored manager. Opening an object, through its registered handler or
 * OnUp, shows its up screen under the same key and then its text; a stage-assigned OnShow replaces
 * the default common text. Pulley toggles a rope through animator states, TreasureChest, WoodenBox
 * and VacantHouseShelf swap lid objects and reset them on close, and VacantHouseDoor switches
 * stage.
 */
using EscapeSystem.ObjReferenceInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace EscapeSystem.ObjReference
{
    /// <summary>
    /// The register, show and text steps here are repeated by Barrel, Pond, Mural, Grass, Ground
    /// and Owl with their own keys and default texts.
    /// </summary>
    public class Wall : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            // Registering under the same key that WallUp passes to Show keeps the event entry and
            // the up screen it opens paired.
            manager.GetCommonMethod.SetEvent(CommonObjNames.WALL, WallUp);
        }

        public void OnUp()
        {
            WallUp();
        }

        private void WallUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.WALL);

            OnTextShow();
        }

        void OnTextShow()
        {

            // A non-null OnShow, usually set by a stage manager, fully replaces the default line.
            // The return keeps the common text from also appearing.
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "荒野の壁アップ(通常)");
        }
    }

    /// <summary>
    /// Same flow as Wall under the BARREL key.
    /// </summary>
    public class Barrel : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.BARREL, BarralUp);
        }

        public void OnUp()
        {
            BarralUp();
        }

        private void BarralUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.BARREL);

            OnTextShow();
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "公園の樽アップ(通常)");
        }
    }

    public class Pond : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.POND, PondUp);
        }

        public void OnUp()
        {
            PondUp();
        }

        private void PondUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.POND);

            OnTextShow();
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "公園の泉アップ(通常)");
        }
    }

    /// <summary>
    /// GameStage25 assigns this class's OnShow, so in that stage the default mural text below is
    /// replaced.
    /// </summary>
    public class Mural : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.MURAL, MuralUp);
        }

        public void OnUp()
        {
            MuralUp();
        }

        private void MuralUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.MURAL);

            OnTextShow();
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "遺跡の壁画アップ(通常)");
        }
    }

    public class Pulley : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        /// <summary>
        /// Rope position that the resting animation shows. Init sets it to true and each OnRope
        /// flips it.
        /// </summary>
        public bool IsRopeUp { get; private set; }

        /// <summary>
        /// True from OnRope until the animation-finished callback or ShowRope clears it. While it
        /// is true, the rope's collision is off.
        /// </summary>
        public bool IsPlaying { get; private set; }

        Animator anima;

        AddEventSystem finishevent;

        public bool IsRopeColl { get; set; }

        /// <summary>
        /// Called after a rope animation finishes, once IsPlaying and rope collision have been
        /// restored.
        /// </summary>
        public Action OnFinishEvent;

        IObjEvent rope;



        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.PULLEY, PulleyUp);
            // The rope has its own event entry, so tapping it calls OnRope without reopening the
            // pulley.
            manager.GetCommonMethod.SetEvent("ロープ", OnRope);
            rope = manager.GetUpScreen.GetUpObjEvent(CommonObjNames.PULLEY, "ロープ");
            IsRopeUp = true;
            anima = manager.GetUpScreen.GetUpObjComponent<Animator>(CommonObjNames.PULLEY, string.Empty);
            // If no Animator is found, AnimaPlay skips every animation and no finish callback is
            // hooked. In that case IsPlaying stays true until ShowRope clears it.
            if (anima != null)
            {
                finishevent = anima.GetComponent<AddEventSystem>();

                if (finishevent != null)
                {
                    // Apart from ShowRope, this callback is the only path that clears IsPlaying.
                    finishevent.AddEvent(OnAnimaFinished);
                }
            }
        }

        public void AddFinishEvent(UnityAction callback)
        {
            finishevent.AddEvent(callback);
        }

        public void OnUp()
        {
            PulleyUp();
        }

        private void PulleyUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.PULLEY);

            OnTextShow();
        }

        /// <summary>
        /// Snaps to the resting pose for the current IsRopeUp, for example ロープ上げている when it is
        /// true. If the screen reopens while a transition was still playing, the rest pose replaces
        /// that transition, so collision and IsPlaying are restored here instead of waiting for the
        /// finish callback.
        /// </summary>
        public void ShowRope()
        {
            AnimaPlay(IsRopeUp ? "ロープ上げている" : "ロープ引いている");

            if (IsPlaying)
            {
                rope.IsColl = true;
                IsPlaying = false;
            }
        }

        public void OnRope()
        {
            AudioController.Play("滑車");

            // Collision goes off before the toggle, so the rope can't be pressed again
            // mid-transition. Trace: IsRopeUp true becomes false and ロープ引く plays; reopening the
            // screen then shows ロープ引いている.
            rope.IsColl = false;
            IsRopeUp = !IsRopeUp;
            IsPlaying = true;

            AnimaPlay(IsRopeUp ? "ロープ上げる" : "ロープ引く");
        }

        void OnAnimaFinished()
        {
            // The restore is deferred through CoroutineCommon.Wait rather than done inside the
            // animation callback itself.
            CoroutineCommon.Wait(() => {
                IsPlaying = false;

                rope.IsColl = true;

                if (OnFinishEvent != null)
                {
                    OnFinishEvent();
                }
            });
        }

        void AnimaPlay(string animaname)
        {
            if (anima != null)
            {
                anima.Play(animaname);
            }
        }

        void OnTextShow()
        {
            // The rope pose is applied before any text, so the screen reflects the rope state
            // whether or not OnShow overrides the text.
            ShowRope();

            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "遺跡の滑車アップ(通常)");
        }
    }

    /// <summary>
    /// Same flow as Wall under the GRASS key.
    /// </summary>
    public class Grass : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.GRASS, GrassUp);
        }

        public void OnUp()
        {
            GrassUp();
        }

        private void GrassUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.GRASS);

            OnTextShow();
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "野原の草アップ(通常)");
        }
    }

    /// <summary>
    /// Same flow as Wall, keyed by GROND.
    /// </summary>
    public class Ground : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.GROND, GroundUp);
        }

        public void OnUp()
        {
            GroundUp();
        }

        private void GroundUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.GROND);

            OnTextShow();
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "野原の地面アップ(通常)");
        }
    }

    /// <summary>
    /// Same flow as Wall under the OWL key.
    /// </summary>
    public class Owl : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.OWL, OwlUp);
        }

        public void OnUp()
        {
            OwlUp();
        }

        private void OwlUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.OWL);

            OnTextShow();
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "街道の石像アップ(通常)");
        }
    }

    public class TreasureChest : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        /// <summary>
        /// Index 0 is the object tagged 開ける and index 1 the one tagged 閉める, by the order Init adds
        /// them. The switch and Close depend on that order.
        /// </summary>
        List<IObjEvent> lids = new List<IObjEvent>();

        /// <summary>
        /// Mirrors whether lids[1] is active.
        /// </summary>
        public bool IsOpen { get; private set; }

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            lids.Add(manager.GetUpScreen.GetUpObjEvent(CommonObjNames.TREASURECHEST, "開ける"));
            lids.Add(manager.GetUpScreen.GetUpObjEvent(CommonObjNames.TREASURECHEST, "閉める"));

            manager.GetCommonMethod.SetEvent(CommonObjNames.TREASURECHEST, TreasureChestUp);
            manager.GetCommonMethod.SetEvent(CommonObjNames.TREASURECHESTSWITCH, OnTreasureChestSwitch);

            var treasure = manager.GetUpScreen.GetUpObj(CommonObjNames.TREASURECHEST);

            // Close runs each time the chest's up screen closes, so the lid is reset before the
            // next view.
            treasure.AddCloseEvent(Close);
        }

        public void OnUp()
        {
            TreasureChestUp();
        }

        private void TreasureChestUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.TREASURECHEST);

            OnTextShow();
        }

        public void OnTreasureChestSwitch()
        {
            lids[0].IsActive = !lids[0].IsActive;
            // lids[1] is set from the already-flipped lids[0], so exactly one of the two ends
            // active. Trace: lids[0] true becomes false, lids[1] becomes true and IsOpen becomes
            // true; a second press reverses all three.
            lids[1].IsActive = !lids[0].IsActive;

            IsOpen = lids[1].IsActive;
        }

        void Close()
        {
            // The chest is reset to the lids[0]-active state only if it was open, so OnClose
            // afterwards sees IsOpen false.
            if (lids[1].IsActive)
            {
                lids[0].IsActive = true;
                lids[1].IsActive = false;
                IsOpen = false;
            }

            if (OnClose != null)
            {
                OnClose();
            }
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "街道の宝箱アップ(通常)");
        }
    }

    /// <summary>
    /// Derives from MonoBehaviour rather than ReferenceEvent, so it has no OnShow or OnClose hook.
    /// Its handler moves to another stage instead of opening an up screen.
    /// </summary>
    public class VacantHouseDoor : MonoBehaviour, IReference
    {
        BaseGameManager manager;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            manager.GetCommonMethod.SetEvent(CommonObjNames.VACANTHOUSEDOOR, OnMove);
        }

        public void OnMove()
        {
            // For example, scene ID 20 shows the refusal text and returns, while 21 or higher
            // proceeds.
            if(SceneMerge.GetActiveSceneID() < 21)
            {
                manager.TextWindowShow("共通", "空家入れない");

                return;
            }

            // Fog is turned off before the stage switch, and the toolbar is told the new location
            // after it.
            manager.GetBgEffect.IsFog = false;
            manager.GetBgObj.ActiveStage("空き家", "空き家");
            manager.GetUIManager.ToolBar.MovedLocation("空き家");
        }
    }

    public class VacantHouseShelf : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        /// <summary>
        /// Index 0 is the upper lid and index 1 the lower one. Each is toggled on its own, unlike
        /// the chest's paired objects.
        /// </summary>
        List<IObjEvent> lids = new List<IObjEvent>();

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            lids.Add(manager.GetUpScreen.GetUpObjEvent(CommonObjNames.VACANTHOUSESHELF, "上の蓋"));
            lids.Add(manager.GetUpScreen.GetUpObjEvent(CommonObjNames.VACANTHOUSESHELF, "下の蓋"));

            manager.GetCommonMethod.SetEvent(CommonObjNames.VACANTHOUSESHELF, VacantHouseShelfUp);
            manager.GetCommonMethod.SetEvent(CommonObjNames.VACANTHOUSESHELFLID, OnShelfLidTop);
            manager.GetCommonMethod.SetEvent(CommonObjNames.VACANTHOUSESHELFSWITCH, OnShelfLidBottom);

            var obj = manager.GetUpScreen.GetUpObj(CommonObjNames.VACANTHOUSESHELF);
            obj.AddCloseEvent(Close);
        }

        public void OnUp()
        {
            VacantHouseShelfUp();
        }

        private void VacantHouseShelfUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.VACANTHOUSESHELF);

            OnTextShow();
        }

        public void OnShelfLidTop()
        {
            AudioController.Play("街_棚");
            lids[0].IsActive = !lids[0].IsActive;
        }

        public void OnShelfLidBottom()
        {
            AudioController.Play("街_棚");
            lids[1].IsActive = !lids[1].IsActive;
        }

        private void Close()
        {
            // OnClose runs before the reset, so it sees the lids as the player left them.
            if (OnClose != null)
            {
                OnClose();
            }

            // If either lid is inactive, both are set active. For example, top inactive and bottom
            // active gives a count of 1, and both are restored.
            if (lids.Count(lid => !lid.IsActive) >= 1)
            {
                lids[0].IsActive = true;
                lids[1].IsActive = true;
            }
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "街の棚アップ(通常)");
        }
    }

    /// <summary>
    /// Uses the same lid logic as TreasureChest under the WOODENBOX keys. Closing its up screen
    /// resets an open box before OnClose runs.
    /// </summary>
    public class WoodenBox : ReferenceEvent, IReference
    {
        BaseGameManager manager;

        List<IObjEvent> lids = new List<IObjEvent>();

        public bool IsOpen { get; private set; }

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            lids.Add(manager.GetUpScreen.GetUpObjEvent(CommonObjNames.WOODENBOX, "開ける"));
            lids.Add(manager.GetUpScreen.GetUpObjEvent(CommonObjNames.WOODENBOX, "閉める"));

            manager.GetCommonMethod.SetEvent(CommonObjNames.WOODENBOX, WoodenBoxUp);
            manager.GetCommonMethod.SetEvent(CommonObjNames.WOODENBOXSWITCH, OnLidSwitch);

            var box = manager.GetUpScreen.GetUpObj(CommonObjNames.WOODENBOX);

            box.AddCloseEvent(Close);
        }

        public void OnUp()
        {
            WoodenBoxUp();
        }

        private void WoodenBoxUp()
        {
            manager.GetUpScreen.Show(CommonObjNames.WOODENBOX);

            OnTextShow();
        }

        public void OnLidSwitch()
        {
            lids[0].IsActive = !lids[0].IsActive;
            // As in the chest, lids[1] takes the inverse of the new lids[0], which keeps the pair
            // mutually exclusive.
            lids[1].IsActive = !lids[0].IsActive;

            IsOpen = lids[1].IsActive;
        }

        void Close()
        {
            if (lids[1].IsActive)
            {
                lids[0].IsActive = true;
                lids[1].IsActive = false;
                IsOpen = false;
            }

            if (OnClose != null)
            {
                OnClose();
            }
        }

        void OnTextShow()
        {
            if (OnShow != null)
            {
                OnShow();

                return;
            }

            manager.TextWindowShow("共通", "街の木箱アップ(通常)");
        }
    }

}
