/*
 * Collects digits from a ten-key pad. OnTenKey parses each key's number from its name and appends
 * it, and a key numbered 10 or more sends the list to the delegate set by SetEvent. The lamps
 * light with an error or open sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EscapeSystem;
public class Tenkey : MonoBehaviour 
{
	public delegate void PushedKeyCheck(List<int> pushedkeys);
	
	protected PushedKeyCheck pushedkey_delegate;

	[SerializeField]
	protected List<UpObjEvent> tenkeylamps;

	public enum TenkeyLamp
	{
		Red,
		Green
	}

	protected List<int> pushkeys = new List<int>();
	
	public virtual void Init()
	{
		pushkeys.Clear();
	}
	
	public virtual void OnTenKey(UpObjEvent key)
	{
		int number = 0;
		// A name that does not parse counts as 0.
		int.TryParse(key.ObjName.Replace("Key", string.Empty), out number);
		AudioController.Play("Tenkey_Btn");
		key.AnimationPlay(0, "押す");
		// "Key3" adds 3. "Key10" submits the list without clearing it, so Init must be called to
		// start over.
		if(number < 10)
		{
			pushkeys.Add(number);
		}
		else
		{
			if(pushedkey_delegate != null)
				pushedkey_delegate(pushkeys);
		}
	}
	
	public virtual void UpTenKey(UpObjEvent key)
	{
		key.AnimationPlay(0, "離す");
	}
	
	public void SetEvent(PushedKeyCheck pushedevent)
	{
		pushedkey_delegate = pushedevent;
	}
	/// <summary>
	/// Flashes the lamp for 0.15 seconds.
	/// </summary>
	public IEnumerator ITenkeyLampActive(TenkeyLamp index)
	{
		if(tenkeylamps.Count == 0)
			yield break;
		
		SetLampActive(index,  true);
		yield return new WaitForSeconds(0.15f);
		SetLampActive(index, false);
	}
	public void SetLampActive(TenkeyLamp index, bool isactive)
	{
		if(tenkeylamps.Count == 0)
			return;
		
		// Red uses entry 0 and Green uses entry 1.
		tenkeylamps[(int)index].IsActive = isactive;
		if(isactive)
		{
			if(index==TenkeyLamp.Red)
				AudioController.Play("Tenkey_Error");
			else
				AudioController.Play("Tenkey_Open");
		}
	}
}
