/*
 * Runs a stage in which two gems, one from the barrel and one from the pulley, are collected and
 * set into the left and right slots of the input device. Once both slots are active, the toolbar
 * locks and the stone-input event starts. Its tween end sets IsCleared and IsDoorFire, which lets
 * EscapeDoorOpen proceed. The rope action turns off collision on the pulley gem until the rope
 * animation reports its finish. IFadeEnd keeps the toolbar locked while the opening text plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using EscapeSystem;
using EscapeSystem.StoneInput;
using EscapeSystem.ObjReference;

public class GameStage06 : BaseGameManager
{
	List<string> answer = new List<string>(){
		"01",
		"03",
		"02",
		"02",
		"03"
	};

	/// <summary>
	/// Index 0 is the barrel gem and index 1 the pulley gem; the handlers below rely on the order
	/// of the Add calls in IInit.
	/// </summary>
	List<IObjEvent> itemgems = new List<IObjEvent>();
	/// <summary>
	/// Index 0 is the left slot and index 1 the right slot.
	/// </summary>
	List<IObjEvent> upstonegems = new List<IObjEvent>();
	Pulley rope;

	// Use this for initialization
	protected override IEnumerator IInit () {
		yield return StartCoroutine(base.IInit());

		//ギミックのイベント(殆どのギミックはUnityの標準機能と、PulleyStoneクラスで実装できるが、これはそこで実装できない)
		GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

		//夜色に光を当たるように変更
		GetAmbienteLight.SetLightColor("夜");
		GetAmbienteLight.AddColorValue(0.15f);

		itemgems.Add(GetUpScreen.GetUpObjEvent("樽", "ジェム"));
		itemgems.Add(GetUpScreen.GetUpObjEvent("滑車", "ジェム"));

		GetUpScreen.GetUpObj("ジェム左(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ6", "宝石"));
		GetUpScreen.GetUpObj("ジェム右(アイテム)").AddShowEvent(()=>TextWindowShow("ステージ6", "宝石"));

		upstonegems.Add(GetUpScreen.GetUpObjEvent("入力装置", "ジェム左"));
		upstonegems.Add(GetUpScreen.GetUpObjEvent("入力装置", "ジェム右"));


		rope = GetObjReference.GetReference<Pulley>();
		rope.AddFinishEvent(RopeAnimaFinish);

		GetCommonMethod.SetEvent("ロープ", OnRope);
	}

	// フェードが終わったあとに一回だけ呼ばれる
	protected override IEnumerator IFadeEnd () {
		yield return StartCoroutine(base.IFadeEnd());
		EventLock(UI.ToolBarType.All, true);
		//ゲーム開始時処理
		yield return TextWindowShow("ステージ6", "開始イベント");
		// Waits one more frame after the text window finishes before unlocking.
		yield return null;
		EventLock(UI.ToolBarType.All, false);
	}


	protected override void EscapeDoorOpen(bool isfirst = true) {
		//エスケープドアのオープンイベント

		if(!GetBgEffect.IsDoorFire) {
			return;
		}

		base.EscapeDoorOpen(true);
	}

	public void OnGetBarrelGem(){
		itemgems[0].IsActive = false;
		ItemGet("item_06_gem", "ジェム左(アイテム)");
	}

	public void OnGetPulleyGem(){
		itemgems[1].IsActive = false;
		ItemGet("item_06_gem", "ジェム右(アイテム)");
	}

	public void OnSetGemLeft(){
		// Without the left gem in Session, the click does nothing.
		if(!Session.GetBoolean("ジェム左(アイテム)")){
			return;
		}
		upstonegems[0].IsActive = true;

		GetItem.ItemUsed("ジェム左(アイテム)");
		OnSetGem();
	}

	public void OnSetGemRight(){
		if(!Session.GetBoolean("ジェム右(アイテム)")){
			return;
		}
		upstonegems[1].IsActive = true;

		GetItem.ItemUsed("ジェム右(アイテム)");
		OnSetGem();
	}

	void OnSetGem(){
		// Counts the filled slots: after only the left gem is set the count is 1 and nothing
		// happens; setting the right gem makes it 2 and starts the event.
		if(upstonegems.Count(upstonegem=>upstonegem.IsActive) == 2){
			EventLock(UI.ToolBarType.All, true);

			CoroutineCommon.Wait(0.5f, ()=>{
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

	void OnRope(){
		// The pulley gem cannot be clicked while the rope animates; RopeAnimaFinish turns
		// collision back on.
		itemgems[1].IsColl = false;
		rope.OnRope();
	}

	void RopeAnimaFinish(){
		itemgems[1].IsColl = true;
	}
}
