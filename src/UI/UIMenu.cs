/*
 * In-game pause menu. OnMenu opens it over the stage: it turns on background collision (and
 * up-screen collision when that screen is raised), switches the camera into menu mode, hides an
 * open text window and shows the rectangle ad. OnBack undoes these steps. The other handlers play
 * a click sound and run callbacks that UIManager installs through the Set*Event methods, and most
 * of them return at once while CameraFade is active. Init stores the game manager, which every
 * handler needs afterwards, and prepares the hint view and hint web view.
 */
using GameExtention;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class UIMenu : MonoBehaviour,IUIObject
    {
        [SerializeField]
        private GameObject body;

        [SerializeField]
        private Button button;
        /// <summary>
        /// Serialized group of the menu's buttons; any of them may be left unassigned, and every
        /// use checks for null first.
        /// </summary>
        [System.Serializable] private struct Button{
            public ButtonObj home;
            public ButtonObj stageselect;
            public ButtonObj back;
            public ButtonObj hint;
            public ButtonObj answer;
            public ButtonObj mail;
        }

        [SerializeField]
        private UILabel hintlabel = null;

        [SerializeField]
        private UILabel infolabel = null;

        [SerializeField]
        private UILabel stagenumber_label = null;

        [SerializeField]
        private UIHintView hintview = null;

        [SerializeField] private NGUIWebview hintwebview = null;

        /// <summary>
        /// Text paths handed to the hint view's loader in Init.
        /// </summary>
        [SerializeField]
        private List<string> dltextpaths;

        [SerializeField]
        private GameObject hintclose = null;
        

        //--------------------------------------------------
        private BaseGameManager manager = null;
        //--------------------------------------------------

        private int stageid = 1;

        //--------------------------------------------------

        private bool istap = false;

        //--------------------------------------------------
        
        public bool IsActive {
            get
            {
                // Reports false when no body is assigned, and the setter then does nothing.
                return body != null && body.activeSelf;
            }
            set
            {
                if (body != null)
                {
                    body.SetActive(value);
                }
            }
        }

        public bool IsAnswewr { get; private set; }

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;

            if (IsActive)
            {
                IsActive = false;
            }

            // Copies the stage number text from the top bar, so the toolbar must already be
            // reachable through the manager's UI manager.
            stagenumber_label.text = manager.GetUIManager.ToolBar.Topbar.StageNumberLabel;

            IsAnswewr = false;

            stageid = SceneMerge.GetActiveSceneID();

            hinttag = PublicMethod.StringBuild("hint");
            answertag = PublicMethod.StringBuild("answer");

            if (hintview != null)
            {
                hintview.Init(dltextpaths.ToArray());
            }

            if (hintwebview != null)
            {
                // The web view receives four key/value pairs before its Init, including the scene
                // id and whether ads are on; each Init call appends another four.
                hintwebview.getdatas.Add(new NGUIWebview.GetDataObj(new ActTransmission.GetData("os", "android")));
                hintwebview.getdatas.Add(new NGUIWebview.GetDataObj(new ActTransmission.GetData("stage",SceneMerge.GetActiveSceneID())));
                hintwebview.getdatas.Add(new NGUIWebview.GetDataObj(new ActTransmission.GetData("adenable", AdManager.IsAd ? "adon" : "adoff")));
                hintwebview.getdatas.Add(new NGUIWebview.GetDataObj(new ActTransmission.GetData("answer", "on")));
                hintwebview.Init();
            }
        }

        public void TextUpDate()
        {
        }

        public void OnMenu()
        {
            // During a camera fade the tap is ignored entirely, with no sound played.
            if (CameraFade.IsActive)
            {
                return;
            }

            AudioController.Play("UI_Btn");
            IsActive = true;

            manager.GetBgObj.IsColl = true;
            if (manager.GetUpScreen.IsUp)
            {
                manager.GetUpScreen.IsColl = true;
            }

            manager.GetCameraCon.MenuActive(true);

            // istextwindow remembers that the text window was open so that OnBack can reopen it.
            if (manager.GetUIManager.GetTextWindow.IsActive)
            {
                istextwindow = true;
                manager.GetUIManager.GetTextWindow.IsActive = false;
            }

            // When an ad manager exists, the rectangle ad is shown and the banner is hidden using
            // an empty name.
            if(Singleton<AdManager>.Instance != null)
            {
                Singleton<AdManager>.Instance.RectangleShow("レクタングル");
                Singleton<AdManager>.Instance.BannerHide(string.Empty);
            }
        }

        /// <summary>
        /// If the hint web view is open, Back only closes it and its close button and brings the
        /// rectangle ad back.
        /// Otherwise the whole menu closes.
        /// </summary>
        public void OnBack()
        {
            if (CameraFade.IsActive)
            {
                return;
            }

            AudioController.Play("UI_Btn");

            if (!hintwebview.ViewStat)
            {
                IsActive = false;

                // When the up screen is raised, only its collision is turned off; otherwise the
                // background's collision is.
                if (!manager.GetUpScreen.IsUp)
                {
                    manager.GetBgObj.IsColl = false;
                }
                if (manager.GetUpScreen.IsUp)
                {
                    manager.GetUpScreen.IsColl = false;
                }

                manager.GetCameraCon.MenuActive(false);

                // Runs the back callback, which UIManager sets to show every toolbar again.
                if (button.back != null)
                {
                        button.back.EventExecute();
                }
                if (istextwindow)
                {
                    istextwindow = false;
                    manager.GetUIManager.GetTextWindow.IsActive = true;
                }

                // Both banners return and the rectangle ad is hidden, the reverse of what OnMenu
                // does.
                if (Singleton<AdManager>.Instance != null)
                {
                    Singleton<AdManager>.Instance.BannerShow("上段バナー");
                    Singleton<AdManager>.Instance.BannerShow("下段バナー");
                    Singleton<AdManager>.Instance.RectangleHide("レクタングル");
                }
            }
            else
            {
                hintwebview.Hide();
                hintclose.SetActive(false);
                if(Singleton<AdManager>.Instance != null)
                {
                    Singleton<AdManager>.Instance.RectangleShow("レクタングル");
                }
                if (!IsAnswewr)
                {

                }
            }

        }

        public void OnHome()
        {
            if (CameraFade.IsActive || istap)
            {
                return;
            }

            AudioController.Play("UI_Btn"); 
            // istap is set by OnHome and OnSelect and is not cleared anywhere in this class, so
            // after either one runs, both ignore further taps.
            istap = true;

            if (button.home != null)
            {
                    button.home.EventExecute();
            }
        }

        public void OnSelect()
        {
            if (CameraFade.IsActive || istap)
            {
                return;
            }

            AudioController.Play("UI_Btn");
            istap = true;

            if (button.stageselect != null)
            {
                    button.stageselect.EventExecute();
            }

        }

        /// <summary>
        /// Unlike home and select, mail has no istap guard and can run any number of times.
        /// </summary>
        public void OnMail()
        {
            if (CameraFade.IsActive)
            {
                return;
            }

            AudioController.Play("UI_Btn");

            if (button.mail != null)
            {
                    button.mail.EventExecute();
            }

        }

        string hinttag;
        string answertag;
        bool istextwindow;

        public void OnHint()
        {
            if (CameraFade.IsActive)
            {
                return;
            }
            AudioController.Play("UI_Btn");

            if (Singleton<AdManager>.Instance != null)
            {
                Singleton<AdManager>.Instance.RectangleHide("レクタングル");
            }
            // The close button appears together with the web view, and the rectangle ad stays
            // hidden while the hint page is open.
            hintclose.SetActive(true);
            hintwebview.Show();
            if (button.hint != null)
            {
                    button.hint.EventExecute();
            }
        }

        /// <summary>
        /// Repeats the closing steps of the web-view branch in OnBack, but this handler runs even
        /// during a camera fade.
        /// </summary>
        public void OnHintClose()
        {
            AudioController.Play("UI_Btn");
            hintwebview.Hide();
            hintclose.SetActive(false);
            if(Singleton<AdManager>.Instance != null)
            {
                Singleton<AdManager>.Instance.RectangleShow("レクタングル");
            }
        }

        public void OnAnswer()
        {
            if (CameraFade.IsActive)
            {
                return;
            }
            AudioController.Play("UI_Btn");
            // The answer button is hidden before its callback runs. IsAnswewr stays true from then
            // on, because Init is the only place in this class that resets it.
            IsAnswewr = true;
            if (button.answer != null)
            {
                    button.answer.SetActive(false,false);
                    button.answer.EventExecute();
            }
        }


        /// <summary>
        /// Each setter forwards the callback to its button only when that button is assigned.
        /// </summary>
        public void SetBackEvent(EventDelegate.Callback callback)
        {
            if (button.back != null)
            {
                button.back.SetEvent(callback);
            }
        }

        public void SetHomeEvent(EventDelegate.Callback callback)
        {
            if (button.home != null)
            {
                button.home.SetEvent(callback);
            }
        }

        public void SetSelectEvent(EventDelegate.Callback callback)
        {
            if (button.stageselect != null)
            {
                button.stageselect.SetEvent(callback);
            }
        }

        public void SetHintEvent(EventDelegate.Callback callback)
        {
            if (button.hint != null)
            {
                button.hint.SetEvent(callback);
            }
        }

        public void SetAnswerEvent(EventDelegate.Callback callback)
        {
            if (button.answer != null)
            {
                button.answer.SetEvent(callback);
            }
        }

        public void SetMailEvent(EventDelegate.Callback callback)
        {
            if (button.mail != null)
            {
                button.mail.SetEvent(callback);
            }
        }
    }
}
