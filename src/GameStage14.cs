/*
 * Runs a stage with a four-key stone input, a shovel, a patch of soil and a pocket watch. Digging
 * with the shovel swaps the soil for a hole and reveals the watch. The watch close-up toggles
 * between lid states, and closing the close-up resets it to closed. A correct entry starts the
 * stone input event, whose tween end clears the stage and lets the door open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using EscapeSystem;
using EscapeSystem.StoneInput;
using EscapeSystem.ObjReference;


public class GameStage14 : BaseGameManager
{
	private UpStoneInputBase input;
	/// <summary>
	/// Values repeat, so only the count of presses, four here, decides when a wrong attempt is
	/// judged.
	/// </summary>
	private List<string> answers = new List<string> { "01", "02", "02", "01" };
	private IObjEvent itemshovel;
	private IObjEvent itemclock;
	private List<IObjEvent> clocks = new List<IObjEvent>();
	/// <summary>
	/// True while the watch lid is open; ClockClose resets it.
	/// </summary>
	private bool isclockopen = false;
	private IObjEvent upsoil;
	private IObjEvent upsoilhole;

	protected override IEnumerator IInit()
	{
		yield return StartCoroutine(base.IInit());

		input = GetUpScreen.GetUpObjComponent<UpStoneInputBase>("入力装置", string.Empty);
		input.Init(AnswerCheck);
		GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

		GetAmbienteLight.SetLightColor("昼");
		GetAmbienteLight.LerpLightColor("黄昏", 0.05f);

		itemshovel = GetBgObj.GetBgObjEvent("空の門", "シャベル");
		itemclock = GetUpScreen.GetUpObjEvent("地面", "懐中時計");
		GetUpScreen.GetUpObj("懐中時計(アイテム)").AddCloseEvent(ClockClose);
		clocks.Add(GetUpScreen.GetUpObjEvent("懐中時計(アイテム)", "開ける"));
		clocks.Add(GetUpScreen.GetUpObjEvent("懐中時計(アイテム)", "閉める"));
		upsoil = GetUpScreen.GetUpObjEvent("地面", "掘る");
		upsoilhole = GetUpScreen.GetUpObjEvent("地面", "穴");

		GetUpScreen.GetUpObj("シャベル(アイテム)").AddShowEvent(() => { TextWindowShow("ステージ14", "スコップ"); });
		GetUpScreen.GetUpObj("懐中時計(アイテム)").AddShowEvent(() => { TextWindowShow("ステージ14", "懐中時計_閉"); });
		// Before digging, the hole is inactive and 地面_1 shows. Once the hole is dug and the watch
		// taken, 地面_2 shows. With the hole dug and the watch still there, no text shows.
		GetObjReference.GetReference<Ground>().OnShow = () =>
		{
			if (!upsoilhole.IsActive) TextWindowShow("ステージ14", "地面_1");
			else if (!itemclock.IsActive) TextWindowShow("ステージ14", "地面_2");
		};
	}

	protected override IEnumerator IFadeEnd()
	{
		yield return StartCoroutine(base.IFadeEnd());
	}

	protected override void EscapeDoorOpen(bool isfirst = true)
	{
		if (!GetBgEffect.IsDoorFire) return;
		base.EscapeDoorOpen(true);
	}

	/// <summary>
	/// A match locks the toolbar and starts the event after 0.5 s. A fourth press without a match
	/// shows the error and resets the input.
	/// </summary>
	private void AnswerCheck(List<string> pushedkey)
	{
		if (pushedkey.ListEqual(answers))
		{
			EventLock(UI.ToolBarType.All, true);
			CoroutineCommon.Wait(0.5f, () =>
			{
				GetUpScreen.AllClose(false);
				GetObjStoneInput.EventStart();
			});
		}
		else if (pushedkey.Count >= answers.Count)
		{
			input.AllPushed();
			StartCoroutine(IErr());
		}
	}

	private IEnumerator IErr()
	{
		yield return TextWindowShow("共通", "不正解");
		input.Err();
	}

	private void StoneInputEventEnd()
	{
		IsCleared = true;
		GetBgEffect.IsDoorFire = true;
		EventLock(UI.ToolBarType.All, false);
	}

	public void OnGetShovel()
	{
		itemshovel.IsActive = false;
		GetItem.ItemGet("item_14_scoop", "シャベル(アイテム)", true);
		GetUpScreen.Show("シャベル(アイテム)");
	}

	public void OnGetClock()
	{
		itemclock.IsActive = false;
		GetItem.ItemGet("item_14_clock", "懐中時計(アイテム)", true);
		GetUpScreen.Show("懐中時計(アイテム)");
	}

	/// <summary>
	/// Flips the flag, then activates only the event whose tag matches. Starting closed, the flag
	/// becomes true and 閉める is searched, so clocks[1] turns on and 懐中時計_開 shows.
	/// </summary>
	public void OnClockLid()
	{
		isclockopen = !isclockopen;
		string searchtag = !isclockopen ? "開ける" : "閉める";
		clocks.ForEach(clock =>
		{
			clock.IsActive = clock.SearchTag == searchtag;
		});
		var label = !clocks[1].IsActive ? "懐中時計_閉" : "懐中時計_開";
		TextWindowShow("ステージ14", label);
	}

	/// <summary>
	/// Leaves only the 開ける event active, matching the closed flag.
	/// </summary>
	private void ClockClose()
	{
		isclockopen = false;
		clocks.ForEach(clock =>
		{
			clock.IsActive = clock.SearchTag == "開ける";
		});
	}

	public void OnSoil()
	{
		// Without the shovel, the tap does nothing.
		if (!Session.GetBoolean("シャベル(アイテム)", false)) return;
		GetItem.ItemUsed("シャベル(アイテム)");
		upsoil.IsActive = false;
		upsoilhole.IsActive = true;
		itemclock.IsActive = true;
		// Closes the open text window after digging.
		GetUIManager.GetTextWindow.OnClose();
	}
}
