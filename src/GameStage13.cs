/*
 * Runs a stage with a four-key stone input, a locked chest and a move between two locations. A
 * correct full entry locks the toolbar, closes every close-up after 0.5 s and starts the stone
 * input event. When that event's tween finishes, StoneInputEventEnd marks the stage cleared and
 * sets IsDoorFire, which EscapeDoorOpen requires. The chest needs the key from the barrel before
 * its lid can toggle. Opening the lid plays the cards' tween and makes them tappable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using EscapeSystem;
using EscapeSystem.StoneInput;

public class GameStage13 : BaseGameManager
{
	private UpStoneInputButton input;
	/// <summary>
	/// Compared with the pressed keys by ListEqual in AnswerCheck, so the order entered counts.
	/// </summary>
	private List<string> answer = new List<string>(){"09", "07", "01", "05"};
	private List<IObjEvent> chestlids = new List<IObjEvent>();
	private IObjEvent chestlock;
	private TweenPosition cardspos;
	private IObjEvent itemcards;
	private IObjEvent itemkey;


	protected override IEnumerator IInit()
	{
		yield return StartCoroutine(base.IInit());

		input = GetUpScreen.GetUpObjComponent<UpStoneInputButton>("入力装置", string.Empty);
		input.Init(AnswerCheck);
		// The stone input's tween-finished callback is what clears the stage and unlocks the
		// toolbar.
		GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

		GetUpScreen.GetUpObj("青のカード(アイテム)").SetShowEvent(BlueCardTextShow);
		GetUpScreen.GetUpObj("赤のカード(アイテム)").SetShowEvent(RedCardTextShow);
		GetUpScreen.GetUpObj("黃のカード(アイテム)").SetShowEvent(YellowCardTextShow);

		LightInit();

		UpObj upchest = GetUpScreen.GetUpObj("St13_宝箱");
		upchest.AddCloseEvent(ChestClose);
		// OnChestLid and ChestClose rely on this order: the 開ける event is at index 0 and the 閉める
		// event at index 1.
		chestlids.Add(upchest.GetUpObjEvent("開ける"));
		chestlids.Add(upchest.GetUpObjEvent("閉める"));
		chestlock = upchest.GetUpObjEvent("錠前");
		itemcards = upchest.GetUpObjEvent("カード");
		itemkey = GetUpScreen.GetUpObjEvent("樽", "鍵");
		cardspos = itemcards.GetObjComponent<TweenPosition>();

		GetUpScreen.GetUpObj("宝箱の鍵(アイテム)").AddShowEvent(() =>
		{
			TextWindowShow("ステージ13", "鍵");
		});
	}

	protected override IEnumerator IFadeEnd()
	{
		yield return StartCoroutine(base.IFadeEnd());
	}

	protected override void EscapeDoorOpen(bool isfirst = true)
	{
		// Nothing happens until StoneInputEventEnd has set IsDoorFire; the base call always gets
		// true, whatever isfirst was.
		if (!GetBgEffect.IsDoorFire) return;
		base.EscapeDoorOpen(true);
	}

	/// <summary>
	/// Runs after each press. A match locks input and starts the event. Once four keys are pressed
	/// without a match, it shows the error. With fewer than four keys it does nothing, so entry
	/// continues.
	/// </summary>
	private void AnswerCheck(List<string> pushedkey)
	{
		if (pushedkey.ListEqual(answer))
		{
			EventLock(UI.ToolBarType.All, true);
			input.IsAnswer = true;
			CoroutineCommon.Wait(0.5f, () =>
			{
				GetUpScreen.AllClose(false);
				GetObjStoneInput.EventStart();
			});
		}
		else if (pushedkey.Count >= answer.Count)
		{
			input.AllPushed();
			StartCoroutine(IErr());
		}
	}

	private IEnumerator IErr()
	{
		// Waits for the message window to finish before input.Err, so the reset follows the
		// message.
		yield return TextWindowShow("共通", "不正解");
		input.Err();
	}

	private void StoneInputEventEnd()
	{
		IsCleared = true;
		GetBgEffect.IsDoorFire = true;
		// Releases the toolbar lock taken in AnswerCheck.
		EventLock(UI.ToolBarType.All, false);
	}


	private void LightInit()
	{
		GetAmbienteLight.SetLightColor("昼");
	}

	private void St02LightInit()
	{
		GetAmbienteLight.SetLightColor("夜");
		GetAmbienteLight.AddColorValue(0.05f);
	}

	public void OnMovedSt02()
	{
		EventLock(UI.ToolBarType.All, true);
		// The toolbar stays locked until IStageMove finishes; IStageMove releases it at its end.
		StartCoroutine(IStageMove(St02LightInit, "St02浮島", "野原"));
	}

	public void OnMovedSt13()
	{
		EventLock(UI.ToolBarType.All, true);
		StartCoroutine(IStageMove(LightInit, "浮島", "野原"));
	}

	/// <summary>
	/// The light change, stage activation and toolbar location run inside the fade callback. The
	/// first arrival at St02浮島 shows a one-time text, guarded by the session flag 初回.
	/// </summary>
	private IEnumerator IStageMove(Action action, string location, string stagetag)
	{
		CameraFade.IsLoadingTextShow = false;
		CameraFade.SetFadeTexture(0);
		AudioController.Play("st_13_st2move");
		yield return CameraFade.Trans(0.5f, 0.5f, Color.white, () =>
		{
			// A null action is allowed and skips the light change.
			if (action != null) action();
			GetBgObj.ActiveStage(location, stagetag);
			GetUIManager.ToolBar.MovedLocation(location);
		});
		if (location == "St02浮島" && !Session.GetBoolean("初回", false))
		{
			Session.SetBoolean("初回", true);
			yield return TextWindowShow("ステージ13", "st_2に来た時(１回のみ)");
		}
		else
		{
			yield return null;
		}
		EventLock(UI.ToolBarType.All, false);
	}

	public void St02EscapeDoor()
	{
	}

	public void St02StoneInput()
	{
	}

	/// <summary>
	/// While the lock is active, a tap only unlocks it, and only if the key is held. After that,
	/// each tap toggles the lid.
	/// </summary>
	public void OnChestLid()
	{
		// 錠前ロック
		if (chestlock.IsActive)
		{
			if (!Session.GetBoolean("宝箱の鍵(アイテム)", false))
			{
				return;
			}
			AudioController.Play("st_13_鍵");
			chestlock.IsActive = false;
			GetItem.ItemUsed("宝箱の鍵(アイテム)");
			TextWindowShow("共通", "鍵で何かを開けた時");
		}
		else
		{
			chestlids[0].IsActive = !chestlids[0].IsActive;
			// Sets index 1 to the opposite of index 0 after the toggle, so exactly one lid state
			// is active. For example, if 開ける was active, it turns off, 閉める turns on and the cards
			// tween plays.
			chestlids[1].IsActive = !chestlids[0].IsActive;
			if (chestlids[1].IsActive)
			{
				// The tween only plays while the cards object is active.
				if (cardspos.gameObject.activeSelf) cardspos.Play();
				itemcards.IsColl = true;
			}
			else
			{
				if (cardspos.gameObject.activeSelf)
				{
					cardspos.ResetToBeginning();
					// Cards are not tappable after a reset, until the lid opens again.
					itemcards.IsColl = false;
				}
			}
		}
	}

	/// <summary>
	/// Closing the close-up with the lid open puts it back to the closed state and rewinds the
	/// cards tween.
	/// </summary>
	private void ChestClose()
	{
		if (chestlids[1].IsActive)
		{
			chestlids[0].IsActive = true;
			chestlids[1].IsActive = false;
		}
		if (cardspos.gameObject.activeSelf) cardspos.ResetToBeginning();
	}

	public void OnGetKey()
	{
		// Hides the key in the barrel before adding it to the items, so it can only be taken once.
		itemkey.IsActive = false;
		GetItem.ItemGet("item_04_key", "宝箱の鍵(アイテム)", true);
		GetUpScreen.Show("宝箱の鍵(アイテム)");
	}

	public void OnGetCards()
	{
		itemcards.IsActive = false;
		GetItem.ItemGet("item_13_card_01", "赤のカード(アイテム)", true);
		GetItem.ItemGet("item_13_card_02", "黃のカード(アイテム)", true);
		GetItem.ItemGet("item_13_card_03", "青のカード(アイテム)", true);
		GetUpScreen.Show(false, "カード(アイテム)");
		// Once the cards are taken the chest close-up is taken out of the open ones, so closing returns past it.
		GetUpScreen.RemoveUpObj("St13_宝箱");
	}

	public void OnSt02Wall()
	{
		GetUpScreen.Show("St02_壁");
		TextWindowShow("ステージ13", "壁画");
	}

	public void OnSt02Chest()
	{
		GetUpScreen.Show("St13_宝箱");
		// The locked message shows only until the key has opened the lock.
		if (chestlock.IsActive) TextWindowShow("共通", "鍵がかかった物");
	}

	private void BlueCardTextShow()
	{
		TextWindowShow("ステージ13", "青のカード");
	}

	private void RedCardTextShow()
	{
		TextWindowShow("ステージ13", "赤のカード");
	}

	private void YellowCardTextShow()
	{
		TextWindowShow("ステージ13", "黄のカード");
	}
}
