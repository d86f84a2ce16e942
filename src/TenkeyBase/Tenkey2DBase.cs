/*
 * Holds the digit list of a 2D keypad. OnTenKey appends key numbers up to displaycount, OnClearKey
 * drops the last one, and OnEnterKey passes the list to the delegate from Init or SetEvent. The
 * error and success lamps come from tenkeysysteminfo. The keypad's colliders are switched off
 * while the error shows and once success is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace TenkeyBase
{
	public class Tenkey2DBase : MonoBehaviour 
	{
		protected PushedKeyCheck pushedkey_delegate;

		[SerializeField]
		protected List<GameObject> tenkeysysteminfo;

		[SerializeField]
		protected int displaycount = 8;
		
		protected List<int> pushedkeys = new List<int>();
		
		protected List<Collider2D> coll2ds = new List<Collider2D>();
		
		public virtual void Init(PushedKeyCheck pushedevent = null)
		{
			SetEvent(pushedevent);
			// GetComponentsInChildren skips inactive objects by default, so only colliders on
			// objects active at this moment are collected.
			List<Collider2D> temps = gameObject.GetComponentsInChildren<Collider2D>().ToList();
			temps.ForEach(delegate(Collider2D temp) 
				{
					coll2ds.Add(temp);
				}
			);
		}
		
		public virtual void PushedKeyClear()
		{
			pushedkeys.Clear();
		}
		
		public virtual void OnTenKey(UIBasicSprite key)
		{
			
			int number = 0;
			int.TryParse(key.cachedGameObject.name, out number);
			// With the default of 8, a ninth digit is ignored.
			if(pushedkeys.Count >= displaycount)
				return;
			pushedkeys.Add(number);
		}
		
		public virtual void OnEnterKey()
		{
			// The list is passed as it is and not cleared; PushedKeyClear does that.
			if(pushedkey_delegate != null)
				pushedkey_delegate(pushedkeys);
		}
		
		public virtual void OnClearKey()
		{
			if(pushedkeys.Count >= 1)
				pushedkeys.RemoveAt(pushedkeys.Count-1);
		}
		
		public virtual void UpTenKey(Tenkey2DButton key)
		{
			key.ButtonSwitch(false);
		}
		
		public void SetEvent(PushedKeyCheck pushedevent)
		{
			pushedkey_delegate = pushedevent;
		}
		public Coroutine TenkeyErr()
		{
			return StartCoroutine(ITenkeyErrActive());
		}
		protected virtual IEnumerator ITenkeyErrActive()
		{
			// With no info objects, or more than two, the coroutine just waits one frame.
			if(tenkeysysteminfo.Count <= 0 || tenkeysysteminfo.Count > 2)
			{
				yield return null;
				yield break;
			}
			SetLampActive(TenkeySystemInfo.Err, true);
			SetColl2DEnable(false);
			yield return new WaitForSeconds(0.5f);
			SetLampActive(TenkeySystemInfo.Err, false);
			SetColl2DEnable(true);
		}
		public virtual void SetLampActive(TenkeySystemInfo index, bool isactive)
		{
			if(tenkeysysteminfo.Count == 0)
				return;
			
			tenkeysysteminfo[(int)index].SetActive(isactive);
			if(isactive)
			{
				if(index==TenkeySystemInfo.Err)
					AudioController.Play("Tenkey_Error");
				else
				{
					AudioController.Play("Tenkey_Open");
					// Success leaves the colliders off. OnEnable turns them back on only while
					// success is not shown.
					if(index == TenkeySystemInfo.Success)
						SetColl2DEnable(false);
				}
			}
		}
		public void SetColl2DEnable(bool isenable)
		{
			coll2ds.ForEach(delegate(Collider2D coll2d) 
				{
					coll2d.enabled = isenable;
				});
		}

		protected virtual void OnEnable ()
		{
			if(!tenkeysysteminfo[(int)TenkeySystemInfo.Success].activeSelf)
			{
				SetLampActive(TenkeySystemInfo.Err, false);
				SetColl2DEnable(true);
			}
		}
	}
}
