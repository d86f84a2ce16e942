/*
 * Tracks taps on a tablet of key objects. OnKey moves a press effect onto the tapped key, records
 * the key's number and hands the growing list to the registered delegate. UpKey hides the press
 * effect, and IAlertActive and SetEffectActive show the alert or answer effect with a sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Tablet : MonoBehaviour 
{
	//  0 : エラー
	//  1 : 成功
	[SerializeField]
	private List<GameObject> effects;
	
	[SerializeField]
	private Transform pusheffect;
	private EscapeSystem.UpObjEvent pushedkey;

	public delegate void PushedKeyCheck(List<int> pushedkeys);
	
	protected PushedKeyCheck pushedkey_delegate;
	
	protected List<int> pushkeys = new List<int>();
	
	public enum Effect
	{
		Alert,
		Answer
	}

	public virtual void Init()
	{
		pushkeys.Clear();
	}
	
	public virtual void OnKey(EscapeSystem.UpObjEvent key)
	{
		// Repeated OnKey calls for the key already held are ignored until UpKey clears it.
		if(pushedkey == key)
			return;
		
		pushedkey = key;
		pusheffect.parent = key.CacheTransform;
		pusheffect.localPosition = Vector3.zero;
		
		int number = 0;
		// "Key7" gives 7, and a name that does not parse gives 0.
		int.TryParse(key.ObjName.Replace("Key", string.Empty), out number);
		AudioController.Play("St07_Tap");
		MyExtention.SetActive(pusheffect, true);
		
		// The list only grows here; Init empties it.
		pushkeys.Add(number);
		if(pushedkey_delegate != null)
			pushedkey_delegate(pushkeys);
	}
	
	public virtual void UpKey(EscapeSystem.UpObjEvent key)
	{
		if(pushedkey != key)
			return;
		pushedkey = null;
		MyExtention.SetActive(pusheffect, false);
	}
	
	public void SetEvent(PushedKeyCheck pushedevent)
	{
		pushedkey_delegate = pushedevent;
	}
	public IEnumerator IAlertActive(System.Action callback)
	{
		if(effects.Count == 0)
			yield break;
		
		if(pusheffect.gameObject.activeSelf)
		{
			MyExtention.SetActive(pusheffect, false);
		}
		
		SetEffectActive(Effect.Alert,  true);
		yield return new WaitForSeconds(0.5f);
		SetEffectActive(Effect.Alert,  false);
		
		if(callback != null)
			callback ();
	}
	
	public void SetEffectActive(Effect index, bool isactive)
	{
		if(effects.Count == 0)
			return;
		
		// Alert uses entry 0 and Answer uses entry 1, so a non-empty list needs both.
		effects[(int)index].SetActive(isactive);
		if(isactive)
		{
			if(index==Effect.Alert)
				AudioController.Play("Tenkey_Error");
			else
				AudioController.Play("Tenkey_Open");
		}
	}
}
