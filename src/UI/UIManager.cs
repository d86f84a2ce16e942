/*
 * Root of the UI that finds its child panels and connects them to the game manager. Awake caches
 * the camera, toolbar, menu, stage-clear and text-window components from its children. Init must
 * come later, since it runs Init on each child implementing IUIObject and then wires button
 * callbacks through those cached references. The home button opens the menu and hides every
 * toolbar, and the menu's back button shows them again.
 */
using GameExtention;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField]
        private Transform upobj_parent = null;

        public Transform GetUpobjParent
        {
            get { return upobj_parent; }
        }

        public UICamera GetUICamera { get; private set; }

        public UIToolBar ToolBar { get; private set; }

        public UIMenu GetMenu { get; private set; }

        public UIStageClear GetStageClear { get; private set; }

        public UITextWindow GetTextWindow { get;private set; }

        public UIOpening GetOpening { get; private set; }
        public UIEnding GetEnding { get; private set; }

        private void Awake()
        {
            if (GetUICamera == null)
            {
                GetUICamera = transform.GetComponentInChildren<UICamera>();
            }

            if (ToolBar == null)
            {
                ToolBar = transform.GetComponentInChildren<UIToolBar>();
            }

            if (GetMenu == null)
            {
                GetMenu = transform.GetComponentInChildren<UIMenu>();
            }

            if (GetStageClear == null)
            {
                GetStageClear = transform.GetComponentInChildren<UIStageClear>();
            }

            if (GetTextWindow == null)
            {
                GetTextWindow = transform.GetComponentInChildren<UITextWindow>();
            }
        }

        public void Init(BaseGameManager manager)
        {
            // GetComponentsInChildren without includeInactive skips components on inactive
            // objects, so those are not initialized here.
            List<IUIObject> objs = transform.GetComponentsInChildren<IUIObject>().ToList();

            objs.ForEach(item => { item.Init(manager); });

            SetEvent(manager);
        }

        private void SetEvent(BaseGameManager manager)
        {
            // The arrows and the up-close button forward straight to the game manager's
            // stage-movement and close methods.
            ToolBar.Bottombar.LeftArrow.SetEvent(manager.StageLeftMove);
            ToolBar.Bottombar.RightArrow.SetEvent(manager.StageRightMove);
            ToolBar.Bottombar.UpClose.SetEvent(manager.UpScreenClose);

            ToolBar.Topbar.Home.SetEvent(() =>
            {
                GetMenu.OnMenu();
                ToolBar.IsToolBarActive(ToolBarType.All, false);
            });

            ToolBar.Topbar.Select.SetEvent(GetStageClear.OnSelect);


            GetMenu.SetHomeEvent(GetStageClear.OnHome);
            GetMenu.SetSelectEvent(GetStageClear.OnSelect);
            GetMenu.SetBackEvent(() =>
            {
                ToolBar.IsToolBarActive(ToolBarType.All, true);
            });
            // Hint and answer are given null in place of a callback here.
            GetMenu.SetHintEvent(null);
            GetMenu.SetAnswerEvent(null);
            GetMenu.SetMailEvent(GetStageClear.OnMail);
        }
    }
}
