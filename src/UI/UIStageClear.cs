/*
 * Shows the stage-clear panel and handles its buttons: two of them fade to another scene, one
 * opens a mail draft, and a fade-in runs when there is no door animation. FadeInit must run before
 * FadeStart, or the fade uses a time of 0 and no callback follows.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// ステージクリア画面と、ホーム・ステージセレクトへの移動
    /// </summary>
    public class UIStageClear : MonoBehaviour
    {
        [SerializeField]
        private GameObject body = null;

        [SerializeField]
        private float scenefadetime = 0.5f;

        private float fadetime = 0f;
        private Action fadeend = null;
        private bool ismove = false;

        /// <summary>
        /// クリア画面を出しているか
        /// </summary>
        public bool IsActive
        {
            get { return body.activeSelf; }
        }

        public void OnHome()
        {
            SceneMove("Title");
        }

        public void OnSelect()
        {
            SceneMove("StageSelect");
        }

        public void OnMail()
        {
            // Opens a mail draft with no recipient and a subject of Stage plus the build index,
            // e.g. Stage3 for build index 3.
            Application.OpenURL("mailto:?subject=Stage" + SceneMerge.GetActiveSceneID());
        }

        /// <summary>
        /// 扉のアニメーションが無い時のフェード
        /// </summary>
        public void FadeInit(float fadetime, Action fadeend)
        {
            this.fadetime = fadetime;
            this.fadeend = fadeend;
        }

        public void FadeStart()
        {
            StartCoroutine(IFade());
        }

        /// <summary>
        /// クリア画面を出す
        /// </summary>
        public void EventStart()
        {
            body.SetActive(true);
        }

        private IEnumerator IFade()
        {
            // fadeend runs only after the fade coroutine has completed.
            yield return CameraFade.Start(CameraFade.Mode.In, fadetime);
            if (fadeend != null)
            {
                fadeend();
            }
        }

        /// <summary>
        /// 2回目からは無視する
        /// </summary>
        private void SceneMove(string scene)
        {
            if (ismove)
            {
                return;
            }
            // ismove is never cleared here, so only the first call to OnHome or OnSelect starts a
            // scene change, even when the buttons are tapped again during the fade.
            ismove = true;
            CameraFade.Trans(scenefadetime, scene, 0f);
        }
    }
}
