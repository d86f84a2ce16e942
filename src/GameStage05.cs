/*
 * Runs one escape stage on top of BaseGameManager. IInit first completes the base setup, then
 * registers the stone-input answer callback, the stone-input tween end, the lighting, the item
 * objects, the text hooks and the flower tween, so the handlers below depend on it having run. A
 * correct key sequence locks the toolbar and starts the stone-input event, whose tween end sets
 * IsCleared and IsDoorFire. EscapeDoorOpen does nothing until then. The soil handler works from
 * Session flags: the fruit plants the seed, then the water bottle makes the flower bloom, and the
 * flower tween's end shows the "花" screen and unlocks the toolbar.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using EscapeSystem;
using EscapeSystem.StoneInput;
using EscapeSystem.ObjReference;

public class GameStage05 : BaseGameManager
{
	UpStoneInputButton input;

	/// <summary>
	/// Expected key sequence. AnswerCheck compares it whole with ListEqual, and its Count (5) is
	/// also how many presses make a complete wrong attempt.
	/// </summary>
	List<string> answer = new List<string>(){
		"01",
		"03",
		"02",
		"02",
		"03"
	};

	IObjEvent itemfruit;
	IObjEvent itembottle;
	IObjEvent soilinseed;

	UpObj upflower;

	TweenAlpha tweenerflower;

	// Use this for initialization
	protected override IEnumerator IInit () {
		yield return StartCoroutine(base.IInit());
		input = GetUpScreen.GetUpObjComponent<UpStoneInputButton>("入力装置", string.Empty);
		// When the lookup finds no component, no callback is registered, so AnswerCheck never runs
		// and input is never dereferenced.
		if(input != null){
			input.Init(AnswerCheck);
		}

		//ギミックのイベント(殆どのギミックはUnityの標準機能と、PulleyStoneクラスで実装できるが、これはそこで実装できない)
		GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

		//夜色に光を当たるように変更
		GetAmbienteLight.SetLightColor("夜");
		GetAmbienteLight.AddColorValue(0.125f);

		itemfruit = GetUpScreen.GetUpObjEvent("草", "果実");
		itembottle = GetBgObj.GetBgObjEvent("遺跡", "空のボトル");

		// Assigned with "=", so it replaces whatever OnShow held instead of adding to it, unlike
		// the SetShowEvent calls below.
		GetObjReference.GetReference<Ground>().OnShow = GroundTextShow;//ここだけ特殊
		GetUpScreen.GetUpObj("空のボトル(アイテム)").SetShowEvent(BottleTextShow);
		GetUpScreen.GetUpObj("水入りボトル(アイテム)").SetShowEvent(BottleInWaterTextShow);
		GetUpScreen.GetUpObj("果実(アイテム)").SetShowEvent(FruitTextShow);

		tweenerflower = GetUpScreen.GetUpObjComponent<TweenAlpha>("地面", "花");
		tweenerflower.SetOnFinished(FlowerTweenFinish);
		soilinseed = GetUpScreen.GetUpObjEvent("地面", "土(種有り)");
	}

	// フェードが終わったあとに一回だけ呼ばれる
	protected override IEnumerator IFadeEnd () {
		yield return StartCoroutine(base.IFadeEnd());
	}


	/// <summary>
	/// isfirst is ignored and true is always forwarded; the door stays shut until
	/// StoneInputEventEnd sets IsDoorFire.
	/// </summary>
	protected override void EscapeDoorOpen(bool isfirst = true) {
		//エスケープドアのオープンイベント

		if(!GetBgEffect.IsDoorFire) {
			return;
		}

		base.EscapeDoorOpen(true);
	}

	/// <summary>
	/// Each press delivers the whole list so far. For example, "01","03","02" neither matches nor
	/// reaches 5 entries, so nothing happens. Five wrong keys trigger AllPushed and the error text,
	/// after which input.Err runs.
	/// </summary>
	void AnswerCheck(List<string> pushedkey){
		if (pushedkey.ListEqual(answer)){
			EventLock(UI.ToolBarType.All, true);
			input.IsAnswer = true;

			// The toolbar stays locked from here until StoneInputEventEnd unlocks it.
			CoroutineCommon.Wait(0.5f, ()=>{
				GetUpScreen.AllClose(false);

				GetObjStoneInput.EventStart();
			});
		}else if(pushedkey.Count >= answer.Count){
			input.AllPushed();
			StartCoroutine(IErr());
		}
	}

	IEnumerator IErr(){
		yield return TextWindowShow("共通", "不正解");
		input.Err();
	}

	void StoneInputEventEnd()
	{
		//ゲームクリアーの判定にするだけ
		IsCleared = true;
		GetBgEffect.IsDoorFire = true;
		EventLock(UI.ToolBarType.All, false);
	}

	public void OnGetFruit(){
		itemfruit.IsActive = false;
		ItemGet("item_05_fruit", "果実(アイテム)");
	}

	public void OnGetBottle(){
		itembottle.IsActive = false;
		ItemGet("item_05_bottle_01", "空のボトル(アイテム)");
	}

	//こだわり
	public void OnGetBottleInWater(){
		if(!Session.GetBoolean("空のボトル(アイテム)")){
			return;
		}
		AudioController.Play("st_05_10_19_水");
		GetItem.ItemUsed("空のボトル(アイテム)");
		ItemGet("item_05_bottle_02", "水入りボトル(アイテム)");
	}

	//水の画像の上をクリックしたとき
	public void OnPond(){
		//没
	}

	//土の上をクリックしたとき
	public void OnSoil(){
		//花が咲いていたら静止画に切り替える
		if(Session.GetBoolean("花咲いた")){
			// Once "花咲いた" is set, the soil only reopens the flower view, so no item is consumed
			// again.
			GetUpScreen.Show("花");
			return;
		}

		// The fruit is checked first, so with both items held, the first click plants and a second
		// click waters.
		if(Session.GetBoolean("果実(アイテム)")){
			GetItem.ItemUsed("果実(アイテム)");
			soilinseed.IsActive = true;
		}else if(Session.GetBoolean("水入りボトル(アイテム)")){
			// Watering before planting does nothing and keeps the bottle.
			if(!soilinseed.IsActive){
				return;
			}
			AudioController.Play("st_05_10_19_水");
			GetUIManager.GetTextWindow.OnClose();
			// The flag is set before the tween plays, so GroundTextShow and later soil clicks
			// already treat the flower as bloomed.
			Session.SetBoolean("花咲いた", true);
			GetItem.ItemUsed("水入りボトル(アイテム)");

			EventLock(UI.ToolBarType.All, true);
			tweenerflower.Play();
		}
	}

	void GroundTextShow(){
		if(Session.GetBoolean("花咲いた")){
			TextWindowShow("ステージ5", "花が咲いた植物");
		}else{
			TextWindowShow("ステージ5", "地面の穴");
		}
	}

	void BottleTextShow(){
		TextWindowShow("ステージ5", "空の瓶");
	}

	void BottleInWaterTextShow(){
		TextWindowShow("ステージ5", "水の入った瓶");
	}

	void FruitTextShow(){
		TextWindowShow("ステージ5", "木の実");
	}

	void SeedTextShow(){
		TextWindowShow("ステージ5", "種");
	}

	void FlowerTweenFinish(){
		StartCoroutine(IFlowerTweenFinish());
	}

	/// <summary>
	/// Shows the flower and waits for its text before releasing the toolbar lock taken in OnSoil.
	/// </summary>
	IEnumerator IFlowerTweenFinish(){
		yield return new WaitForSeconds(0.1f);

		GetUpScreen.Show("花");
		yield return TextWindowShow("ステージ5", "花が咲いた植物");

		EventLock(UI.ToolBarType.All, false);
	}
}
