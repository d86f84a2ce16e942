/*
 * Runs a stage where tapping grass three times reveals hammers in turn, and the third hammer can
 * be taken. The stone input opens a box holding a bent sword. The hammer straightens the sword.
 * Placing the straight sword on the pedestal clears the stage and sets IsDoorFire, which
 * EscapeDoorOpen requires.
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

public class GameStage15 : BaseGameManager
{
	private UpStoneInputBase input;
	private List<string> answers = new List<string> { "00", "03", "02", "01" };
	private List<IObjEvent> itemhammers = new List<IObjEvent>();
	private TweenPosition possword;
	private IObjEvent itemsword;
	private List<IObjEvent> upboxs = new List<IObjEvent>();
	private IObjEvent grass;
	private TweenPosition posgrass;
	/// <summary>
	/// Counts grass taps and is read by GrassTweenFinish to choose which hammer shows.
	/// </summary>
	private int tapcount;
	private List<IObjEvent> bgswords = new List<IObjEvent>();


	protected override IEnumerator IInit()
	{
		yield return StartCoroutine(base.IInit());

		input = GetUpScreen.GetUpObjComponent<UpStoneInputBase>("入力装置", string.Empty);
		input.Init(AnswerCheck);

		GetAmbienteLight.SetLightColor("昼");
		GetAmbienteLight.LerpLightColor("黄昏", 0.15f);

		UpObj upbox = GetUpScreen.GetUpObj("箱");
		upbox.AddCloseEvent(BoxClose);
		upboxs.Add(upbox.GetUpObjEvent("開ける"));
		upboxs.Add(upbox.GetUpObjEvent("閉める"));

		UpObj upgrass = GetUpScreen.GetUpObj("草");
		grass = upgrass.GetUpObjEvent("本体");
		posgrass = upgrass.GetObjComponent<TweenPosition>();
		posgrass.SetOnFinished(GrassTweenFinish);
		itemhammers.Add(GetUpScreen.GetUpObjEvent("草", "ハンマー1"));
		itemhammers.Add(GetUpScreen.GetUpObjEvent("草", "ハンマー2"));
		itemhammers.Add(GetUpScreen.GetUpObjEvent("草", "ハンマー3"));
		itemsword = GetUpScreen.GetUpObjEvent("箱", "剣");
		possword = itemsword.GetObjComponent<TweenPosition>();
		possword.SetOnFinished(SwordTweenFinish);

		bgswords.Add(GetBgObj.GetBgObjEvent("空の門", "台座"));
		bgswords.Add(GetBgObj.GetBgObjEvent("空の門", "台座(剣有り)"));

		GetUpScreen.GetUpObj("ハンマー(アイテム)").AddShowEvent(() => { TextWindowShow("ステージ15", "金槌_通常"); });
		GetUpScreen.GetUpObj("ハンマーズーム(アイテム)").AddShowEvent(() => { TextWindowShow("ステージ15", "金槌_拡大"); });
		GetUpScreen.GetUpObj("剣曲がってる(アイテム)").AddShowEvent(() => { TextWindowShow("ステージ15", "曲がった剣"); });
		GetUpScreen.GetUpObj("剣真っ直ぐ(アイテム)").AddShowEvent(() => { TextWindowShow("ステージ15", "まっすぐ剣"); });
		GetObjReference.GetReference<Wall>().OnShow = () => { TextWindowShow("ステージ15", "模様"); };
		GetObjReference.GetReference<Owl>().OnShow = () => { TextWindowShow("ステージ15", "模様"); };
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

	public void OnGrass()
	{
		posgrass.Play();
		// Turns collision off until GrassTweenFinish, so taps cannot stack during the tween.
		grass.IsColl = false;
		AudioController.Play("st_15_17_木揺れる");
		tapcount++;
	}

	/// <summary>
	/// One tap shows hammer 1, two swap it for hammer 2, and three swap to hammer 3. After the
	/// rewind, the grass stays tappable only while the count is below 3, so the third tap is the
	/// last.
	/// </summary>
	private void GrassTweenFinish()
	{
		if (tapcount == 1)
		{
			itemhammers[0].IsActive = true;
		}
		else if (tapcount == 2)
		{
			itemhammers[0].IsActive = false;
			itemhammers[1].IsActive = true;
		}
		else if (tapcount == 3)
		{
			itemhammers[1].IsActive = false;
			itemhammers[2].IsActive = true;
		}
		posgrass.ResetToBeginning();
		grass.IsColl = tapcount < 3;
	}

	public void OnGetHammer()
	{
		// Only the third hammer can be taken; the first two are hidden by then.
		itemhammers[2].IsActive = false;
		ItemGet("item_15_hammer", "ハンマー(アイテム)");
		GetUpScreen.Show("ハンマー(アイテム)");
	}

	public void OnHammer()
	{
		GetUpScreen.Show("ハンマーズーム(アイテム)");
	}

	public void OnUpBox()
	{
		GetUpScreen.Show("箱");
		TextWindowShow("ステージ15", "石の箱");
	}

	/// <summary>
	/// Before the input is solved, this opens the input device. Afterwards, it shows the open lid
	/// and plays the sword tween, and the sword becomes tappable when the tween ends.
	/// </summary>
	public void OnBox()
	{
		if (!input.IsAnswer)
		{
			GetUpScreen.Show("入力装置");
		}
		else
		{
			upboxs.ForEach(upbox =>
			{
				upbox.IsActive = upbox.SearchTag == "閉める";
			});
			possword.Play();
		}
	}

	/// <summary>
	/// Returns the box to the closed state and rewinds the sword, which stays untappable until the
	/// tween plays again.
	/// </summary>
	private void BoxClose()
	{
		upboxs.ForEach(upbox =>
		{
			upbox.IsActive = upbox.SearchTag == "開ける";
		});
		possword.ResetToBeginning();
		itemsword.IsColl = false;
	}

	private void SwordTweenFinish()
	{
		itemsword.IsColl = true;
	}

	/// <summary>
	/// Only a correct entry gets a response; wrong entries get no reply here.
	/// </summary>
	private void AnswerCheck(List<string> pushedkey)
	{
		if (pushedkey.ListEqual(answers))
		{
			EventLock(UI.ToolBarType.All, true);
			input.IsAnswer = true;
			StartCoroutine(IBoxOpen()); 
		}
	}

	/// <summary>
	/// After 1 s, shows the box and takes the input device out of the close-ups. After another 0.5
	/// s, it calls OnBox, which opens the lid because IsAnswer is already true.
	/// </summary>
	private IEnumerator IBoxOpen()
	{
		yield return new WaitForSeconds(1f);
		GetUpScreen.Show("箱");
		GetUpScreen.RemoveUpObj("入力装置");

		yield return new WaitForSeconds(0.5f);
		OnBox();
		EventLock(UI.ToolBarType.All, false);
	}

	public void OnGetSword()
	{
		itemsword.IsActive = false;
		ItemGet("item_15_sword_01", "剣曲がってる(アイテム)");
		GetUpScreen.Show("剣曲がってる(アイテム)");
	}

	public void OnSword()
	{
		// Without the hammer, nothing happens.
		if (!Session.GetBoolean("ハンマー(アイテム)", false))
		{
			return;
		}
		// Uses up both the bent sword and the hammer, then gives the straight sword in their
		// place.
		GetItem.ItemUsed("剣曲がってる(アイテム)", "ハンマー(アイテム)");
		ItemGet("item_15_sword_02", "剣真っ直ぐ(アイテム)");
		GetUpScreen.Show("剣真っ直ぐ(アイテム)");
		GetUpScreen.RemoveUpObj("剣曲がってる(アイテム)");
	}

	public void OnSwordEvent()
	{
		if (!Session.GetBoolean("剣真っ直ぐ(アイテム)", false))
		{
			TextWindowShow("ステージ15", "白い台座");
			return;
		}
		EventLock(UI.ToolBarType.All, true);
		StartCoroutine(ISwordEvent());

	}

	private IEnumerator ISwordEvent()
	{
		GetItem.ItemUsed("剣真っ直ぐ(アイテム)");
		bgswords.ForEach(bgsword =>
		{
			// Leaves active only the pedestal whose tag contains 剣有り.
			bgsword.IsActive = bgsword.SearchTag.Contains("剣有り");
		});
		yield return new WaitForSeconds(1f);
		// Clearing comes 1 s after the sword is shown on the pedestal.
		IsCleared = true;
		GetBgEffect.IsDoorFire = true;
		EventLock(UI.ToolBarType.All, false);
	}
}
