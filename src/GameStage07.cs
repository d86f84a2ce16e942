/*
 * Runs a stage in which a mallet from the grass breaks the stone box, revealing a cane. Using the
 * cane on the slate plays the wall's line animation. The input device takes a nine-entry sequence
 * of "00" and "01". An exact match locks the toolbar and starts the stone-input event, whose tween
 * end sets IsCleared and IsDoorFire so that EscapeDoorOpen can run. AnswerCheck has no branch for
 * a complete but wrong entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using EscapeSystem;
using EscapeSystem.StoneInput;
using EscapeSystem.ObjReference;

public class GameStage07 : BaseGameManager
{
	UpStoneInputBase input;

	/// <summary>
	/// Only an exact match of all nine entries triggers anything.
	/// </summary>
	List<string> answer = new List<string>(){
		"00",
		"01",
		"01",
		"00",
		"01",
		"00",
		"01",
		"01",
		"00"
	};


	LineAnimetion liner;

	IObjEvent itemmallet;
	IObjEvent itemcane;

	/// <summary>
	/// In order: background normal box, background holed box, close-up normal box, close-up holed
	/// box. OnUpBox reads the last entry to tell whether the box is broken.
	/// </summary>
	List<IObjEvent> boxs = new List<IObjEvent>();

	// Use this for initialization
	protected override IEnumerator IInit () {
		yield return StartCoroutine(base.IInit());
		input = GetUpScreen.GetUpObjComponent<UpStoneInputBase>("入力装置", string.Empty);
		if(input != null){
			input.Init(AnswerCheck);
		}

		GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

		GetAmbienteLight.SetLightColor("暁");

		// Init runs here so that liner.Play in ISlateEvent starts from a prepared state.
		liner = GetUpScreen.GetUpObjComponent<LineAnimetion>("壁", string.Empty);
		liner.Init();
		itemmallet = GetUpScreen.GetUpObjEvent("草", "木槌");
		itemcane = GetUpScreen.GetUpObjEvent("St07_箱", "杖");
		boxs.Add(GetBgObj.GetBgObjEvent("公園","箱(通常)"));
		boxs.Add(GetBgObj.GetBgObjEvent("公園","箱(穴)"));
		boxs.Add(GetUpScreen.GetUpObjEvent("St07_箱","通常"));
		boxs.Add(GetUpScreen.GetUpObjEvent("St07_箱","穴"));

		GetUpScreen.GetUpObj("木槌(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ7","木槌"));
		GetUpScreen.GetUpObj("杖(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ7","杖"));
		GetObjReference.GetReference<Wall>().OnShow = () => TextWindowShow("ステージ7", "ブロックの壁");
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
	/// 答えあわせ
	/// </summary>
	/// <param name="pushedkey">Pushedkey.</param>
	void AnswerCheck(List<string> pushedkey){
		if (pushedkey.ListEqual(answer)){
			EventLock(UI.ToolBarType.All, true);
			input.IsAnswer = true;

			CoroutineCommon.Wait(0.5f, ()=>{
				//イベント開始
				GetUpScreen.AllClose(false);

				GetObjStoneInput.EventStart();
			});
		}
	}

	void StoneInputEventEnd()
	{
		//ゲームクリアーの判定にするだけ
		IsCleared = true;
		GetBgEffect.IsDoorFire = true;
		EventLock(UI.ToolBarType.All, false);
	}

	public void OnGetMallet(){
		itemmallet.IsActive = false;
		ItemGet("item_07_mallet", "木槌(アイテム)");
	}

	public void OnGetCane(){
		itemcane.IsActive = false;
		ItemGet("item_07_cane", "杖(アイテム)");
	}

	public void OnUpBox(){
		GetUpScreen.Show("St07_箱");

		// While the close-up holed box is inactive, the box is still unbroken, so the closed-box
		// text is shown.
		if(!boxs[boxs.Count-1].IsActive){
			TextWindowShow("ステージ7","石の箱_閉");
		}
	}

	public void OnBox(){
		// Without the mallet, clicking the box does nothing.
		if(!Session.GetBoolean("木槌(アイテム)")){
			return;
		}

		AudioController.Play("st_07_20_壊す");

		TextWindowShow("ステージ7","石の箱_開");

		GetItem.ItemUsed("木槌(アイテム)");
		// Turns on exactly the entries whose SearchTag contains "穴" and turns off every other
		// entry.
		boxs.ForEach(box=>box.IsActive = box.SearchTag.Contains("穴"));
	}

	public void OnSlate(){
		if(!Session.GetBoolean("杖(アイテム)")){
			return;
		}
		// Closes any open text before locking, and the lock lasts until the animation in
		// ISlateEvent ends.
		GetUIManager.GetTextWindow.OnClose();

		GetItem.ItemUsedToFrame("杖(アイテム)");
		EventLock(UI.ToolBarType.All, true);

		StartCoroutine(ISlateEvent());
	}

	/// <summary>
	/// Waits for the line animation plus one frame, then releases the lock taken in OnSlate.
	/// </summary>
	IEnumerator ISlateEvent(){
		yield return liner.Play();

		yield return null;
		EventLock(UI.ToolBarType.All, false);
	}
}
