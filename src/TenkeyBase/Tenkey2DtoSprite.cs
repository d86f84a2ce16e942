/*
 * Shows keypad digits as sprites in a row of display slots. The newest digit goes in slot 0 and
 * older ones shift one slot along, clear shifts them back, and sprites[0] fills an empty slot. The
 * slots are hidden during the error flash and whenever a lamp changes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace TenkeyBase
{
	public class Tenkey2DtoSprite : Tenkey2DBase 
	{
		[SerializeField]
		private List<Sprite> sprites;

		[SerializeField]
		private Transform display;
		private List<UI2DSprite> displays = new List<UI2DSprite>();

		private int tapcount;

		public override void Init (PushedKeyCheck pushedevent)
		{
			base.Init (pushedevent);
			List<UI2DSprite> temps = display.GetAllChildren<UI2DSprite>(true);
			temps.ForEach(delegate(UI2DSprite temp) 
			{
				displays.Add(temp);
			});
			tapcount = 0;
		}
		public override void OnTenKey(UIBasicSprite key)
		{
			AudioController.Play("Tenkey_Btn");

			int number = 0;
			int.TryParse(key.cachedGameObject.name, out number);

			// tapcount caps input at the number of slots; this override does not check
			// displaycount.
			if(tapcount >= displays.Count)
				return;
		
			pushedkeys.Add(number); 
		

			// Slots shift right from the back. With digits 1 then 2, the row reads 2, 1, empty.
			for (int i = tapcount; i > 0; i--) 
			{
				if(i-1 >= 0)
				{
					displays[i].sprite2D = displays[i-1].sprite2D;
				}
				else
					break;
			}

			displays[0].sprite2D = sprites[number];

			tapcount++;


		}
		public override void PushedKeyClear()
		{
			base.PushedKeyClear();
			// Every slot goes back to the empty sprite.
			displays.ForEach(delegate(UI2DSprite display) 
				{
					display.sprite2D = sprites[0];
				}
			);
			tapcount = 0;
		}
		public override void OnEnterKey()
		{
			AudioController.Play("Tenkey_Btn");

			base.OnEnterKey ();
		}
		public override void OnClearKey()
		{
			AudioController.Play("Tenkey_Btn");
			
			if(pushedkeys.Count >= 1)
			{
				pushedkeys.RemoveAt(pushedkeys.Count-1);
				
				// Shifting left drops the newest digit from slot 0, so 2, 1, empty becomes 1,
				// empty, empty.
				for (int i = 0; i < tapcount; i++)
				{
					// When every slot is filled, the last one has no right neighbour. The loop
					// stops there, and the next step blanks that slot.
					if(i + 1 <= displays.Count-1)
					{
						displays[i].sprite2D = displays[i + 1].sprite2D;
					}
					else
						break;
				}
				
				displays[tapcount-1].sprite2D = sprites[0];
				tapcount--;
			}
			else
			{
				// If no digits remain, tapcount is reset.
				tapcount = 0;
			}
		}

		protected override IEnumerator ITenkeyErrActive()
		{
			displays.ForEach(delegate(UI2DSprite display) 
				{
					NGUIExtention.SetActive(display, false);
				}
			);
			yield return StartCoroutine(base.ITenkeyErrActive());
			displays.ForEach(delegate(UI2DSprite display) 
				{
					NGUIExtention.SetActive(display, true);
				}
			);
		}


		protected override void OnEnable ()
		{
			base.OnEnable ();
			if(!tenkeysysteminfo[(int)TenkeySystemInfo.Success].activeSelf)
			{
				displays.ForEach(delegate(UI2DSprite display) 
					{
						NGUIExtention.SetActive(display, true);
					}
				);
			}
		}

		public override void SetLampActive (TenkeySystemInfo index, bool isactive)
		{
			base.SetLampActive (index, isactive);
			displays.ForEach(delegate(UI2DSprite display) 
				{
					NGUIExtention.SetActive(display, false);
				}
			);
		}
	}
}
