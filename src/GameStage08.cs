/*
 * Runs a stage built around a book, a whistle and a bird. The book's close-up toggles between two
 * pages. The whistle's close-up has five holes, and pressing them in the order 1,3,4,5,2 is
 * checked prefix by prefix. On a full match with a background name containing "荒野", the whistle is
 * consumed and the bird animator starts. The bird's animation event makes the gem visible and
 * tweens it in, and the tween end makes the gem clickable, hides the bird and unlocks the toolbar.
 * With any other background, the error text plays instead. Setting the gem on the input device
 * starts the stone-input event, which clears the stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using EscapeSystem;
using EscapeSystem.StoneInput;
using EscapeSystem.ObjReference;

public class GameStage08 : BaseGameManager
{
	/// <summary>
	/// Indexed by hole number minus one, so it needs at least five entries.
	/// </summary>
	[SerializeField]
	List<GameObject> toneprefabs = new List<GameObject>();

	IObjEvent itembook;
	IObjEvent itemwhistle;
	IObjEvent itemgem;

	IObjEvent upstonegem;

	List<IObjEvent> bookpages = new List<IObjEvent>();

	/// <summary>
	/// The whistle's hole order; AnswerChek compares presses against it position by position.
	/// </summary>
	List<int> answers = new List<int>(){
		1, 3, 4, 5, 2
	};

	List<int> pushpoints = new List<int>();
	int pushflags;

	Animator tweenerbird;

	TweenPosition tweenergem;

	/// <summary>
	/// Entry i-1 is hole i, filled in IInit from the names "01" to "05".
	/// </summary>
	List<UpObjEvent> whistleholes = new List<UpObjEvent>();

	/// <summary>
	/// Every spawned tone effect is added here, and closing the whistle close-up calls
	/// AnimationFinish on each one.
	/// </summary>
	List<AnimationPool> toneeffects = new List<AnimationPool>();


	// Use this for initialization
	protected override IEnumerator IInit () {
		yield return StartCoroutine(base.IInit());
		//ギミックのイベント(殆どのギミックはUnityの標準機能と、PulleyStoneクラスで実装できるが、これはそこで実装できない)
		GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

		GetAmbienteLight.SetLightColor("暁");
		GetAmbienteLight.AddColorSaturation(-0.1f);

		upstonegem = GetUpScreen.GetUpObjEvent("入力装置", "ジェム");

		itembook = GetUpScreen.GetUpObjEvent("草", "本");
		itemwhistle = GetUpScreen.GetUpObjEvent("樽", "笛");

		bookpages.Add(GetUpScreen.GetUpObjEvent("本拡大(アイテム)", "1ページ目"));
		bookpages.Add(GetUpScreen.GetUpObjEvent("本拡大(アイテム)", "2ページ目"));

		itemgem = GetBgObj.GetBgObjEvent("荒野","ジェム");
		tweenerbird = GetBgObj.GetBgObjEventComponent<Animator>("荒野","鳥");
		tweenerbird.GetComponent<AddEventSystem>().AddEvent(BirdAnimaEvent);

		tweenergem = itemgem.GetObjComponent<TweenPosition>();
		tweenergem.SetOnFinished(GemTweenFinish);


		// i.ToString("d2") gives "01".."05", matching the hole object names.
		for(int i = 1 ; i <= 5; i++){
			whistleholes.Add(GetUpScreen.GetUpObjEvent("笛拡大(アイテム)", i.ToString("d2")));
		}

		GetUpScreen.GetUpObj("笛拡大(アイテム)").AddCloseEvent(() => {
			toneeffects.ForEach(toneeffect=>toneeffect.AnimationFinish());
		});


		GetUpScreen.GetUpObj("笛(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ8","笛_小"));
		GetUpScreen.GetUpObj("笛拡大(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ8","笛_大"));
		GetUpScreen.GetUpObj("ジェム(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ8","宝石"));
		GetUpScreen.GetUpObj("本(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ8","本"));
	}

	// フェードが終わったあとに一回だけ呼ばれる
	protected override IEnumerator IFadeEnd () {
		yield return StartCoroutine(base.IFadeEnd());
	}


	protected override void EscapeDoorOpen(bool isfirst = true) {
		//エスケープドアのオープンイベント

		if(!GetBgEffect.IsDoorFire) {
			return;
		}

		base.EscapeDoorOpen(true);
	}

	/// <summary>
	/// One gem is enough here, so the event starts right away with no slot count.
	/// </summary>
	public void OnSetGem(){
		if(!Session.GetBoolean("ジェム(アイテム)")){
			return;
		}

		GetItem.ItemUsed("ジェム(アイテム)");
		upstonegem.IsActive = true;

		EventLock(UI.ToolBarType.All, true);
		CoroutineCommon.Wait(0.5f, ()=>{
			//イベント開始
			GetUpScreen.AllClose(false);

			GetObjStoneInput.EventStart();
		});


	}

	void StoneInputEventEnd()
	{
		//ゲームクリアーの判定にするだけ
		IsCleared = true;
		GetBgEffect.IsDoorFire = true;
		EventLock(UI.ToolBarType.All, false);
	}

	public void OnGetBook(){
		itembook.IsActive = false;
		ItemGet("item_08_book", "本(アイテム)");
	}

	public void OnBook(){
		AudioController.Play("st_04_08_09_16_25_本を開く");
		
		GetUpScreen.Show("本拡大(アイテム)");
		GetUpScreen.RemoveUpObj("本(アイテム)");

		// Picks the text from the page currently shown.
		var text = bookpages[1].IsActive ? "2ページ" : "1ページ" ;
		TextWindowShow("ステージ8", text);
	}
	public void OnZoomBook(){
		AudioController.Play("st_04_08_09_16_25_本を開く");
		// Page 1 is set to the opposite of page 0, so exactly one page is active after each click:
		// if page 0 was active, page 1 becomes the active one.
		bookpages[0].IsActive = ! bookpages[0].IsActive;
		bookpages[1].IsActive = ! bookpages[0].IsActive;

		var text = bookpages[1].IsActive ? "2ページ" : "1ページ" ;
		TextWindowShow("ステージ8", text);
	}

	public void OnGetWhistle(){
		itemwhistle.IsActive = false;
		ItemGet("item_08_whistle", "笛(アイテム)");
	}

	public void OnWhistle(){
		// Clears any earlier partial sequence each time the whistle is opened.
		WhistlePushedInit();

		GetUpScreen.Show("笛拡大(アイテム)");
		GetUpScreen.RemoveUpObj("笛(アイテム)");
	}

	public void OnZoomWhistle_01(){
		AnswerChek(1);
	}

	public void OnZoomWhistle_02(){
		AnswerChek(2);
	}

	public void OnZoomWhistle_03(){
		AnswerChek(3);
	}

	public void OnZoomWhistle_04(){
		AnswerChek(4);
	}

	public void OnZoomWhistle_05(){
		AnswerChek(5);
	}

	/// <summary>
	/// Records the press, then checks only the prefix so far. For example, 1,3 matches the start of
	/// 1,3,4,5,2 and waits for more presses, while 1,3,2 differs at index 2 and resets. The full
	/// match 1,3,4,5,2 passes ListEqual and then branches on the background.
	/// </summary>
	void AnswerChek(int pushpoint){
		AnimationPool toneeffect = ObjectPool.GetGameObject(toneprefabs[pushpoint-1]).GetComponent<AnimationPool>();
		toneeffect.Init(whistleholes[pushpoint-1].CacheTransform);
		toneeffects.Add(toneeffect);
		
		pushpoints.Add(pushpoint);

		// For example, hole 3 gives "st_08_笛_03".
		var playname = PublicMethod.StringBuild(
			"st_08_笛_",
			pushpoint.ToString("d2")
		);
		AudioController.Play(playname);
		
		var iscollect = true;
		for(int i = 0 ; i < pushpoints.Count && i < answers.Count ; i++){
			iscollect &= pushpoints[i] == answers[i];
		}
		
		
		if(iscollect){
			if(pushpoints.ListEqual(answers)){
				// Away from "荒野", the whistle goes to the frame, the sequence resets and IErr
				// shows the hint and later unlocks. In "荒野", the whistle is used up and the
				// animator's "Event" flag starts the bird.
				if(!GetBgObj.GetBgName.Contains("荒野")){

					EventLock(UI.ToolBarType.All, true);

					GetItem.ItemUsedToFrame("笛(アイテム)");
					CoroutineCommon.Wait(0.5f, ()=>{
						GetUpScreen.AllClose(false);
						WhistlePushedInit();
						StartCoroutine(IErr());
					});
				}else{
					GetUIManager.GetTextWindow.OnClose();

					EventLock(UI.ToolBarType.All, true);
					GetItem.ItemUsed("笛(アイテム)");

					CoroutineCommon.Wait(0.5f, ()=>{
						GetUpScreen.AllClose(false);
						tweenerbird.SetBool("Event", true);
					});
				}
			}
			
		}else {
			//不正解

			WhistlePushedInit();
		}
	}
	
	/// <summary>
	/// Releases the lock taken in AnswerChek after the text and one more frame.
	/// </summary>
	IEnumerator IErr(){
		yield return TextWindowShow("ステージ8","笛_別の場所");
		yield return null;
		EventLock(UI.ToolBarType.All, false);
	}
	
	void WhistlePushedInit(){
		pushflags = 0;
		pushpoints.Clear();
	}

	public void OnGetGem(){
		itemgem.IsActive = false;
		ItemGet("item_06_gem", "ジェム(アイテム)");
	}

	/// <summary>
	/// Called from the bird's animator through AddEventSystem; it shows the gem and starts its
	/// tween.
	/// </summary>
	void BirdAnimaEvent(){
		AudioController.Play("st_08_鳥の声_宝石持ってくるとき");
		itemgem.IsActive = true;
		tweenergem.Play();
	}

	/// <summary>
	/// The gem becomes clickable only once the tween has landed; this also releases the lock taken
	/// when the bird was started.
	/// </summary>
	void GemTweenFinish(){
		itemgem.IsColl = true;
		tweenerbird.gameObject.SetActive(false);
		EventLock(UI.ToolBarType.All, false);
	}
}
