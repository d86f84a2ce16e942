/*
 * Cycles each button's symbol through the sprites list. A tap shows the button pushed, advances
 * its count and pops it, then shows the sprite for the new count and passes the counts in "d2"
 * format to the answer check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace EscapeSystem.StoneInput
{
	public class UpStoneInputSprite : UpStoneInputBase 
	{
		[SerializeField]
		private List<Sprite> sprites;

		[SerializeField]
		private List<SpriteRenderer> buttonsymbols;

		private List<int> tapcounts = new List<int>();
		
		public override void Init (StoneInputAnswerCheck answercheck)
		{
			base.Init (answercheck);

			// Each symbol gets one count, so buttons need one-based PushedButton values up to this
			// many.
			for (int i = 0; i < buttonsymbols.Count; i++)
			{
				tapcounts.Add(0);
				pushedkey.Add("01");
			}
		}
	
		public override void OnKeyDown(UpStoneButton button)
		{
			if(IsAnswer)
				return;

			button.IsColl2D = false;
			
			button.OnPush();

			if(!AudioController.IsPlaying("Input_button"))
				AudioController.Play("Input_button");
			
			StartCoroutine(IScale(button));
		}

		protected override IEnumerator IScale(UpStoneButton button) 
		{
			float starttime = Time.realtimeSinceStartup;
			float diff = Time.realtimeSinceStartup - starttime;
			float interval = 0.025f;
			Vector3 to = new Vector3(1.1f, 1.1f, 1.1f);
			
			int index = 0;
			// A PushedButton of "02" selects slot 1. Its count wraps to 0 after the last sprite,
			// so with four sprites, taps give 1, 2, 3, 0.
			int.TryParse(button.PushedButton, out index);
			index--;
			tapcounts[index] = tapcounts[index] < sprites.Count-1 ? tapcounts[index] + 1 : 0;
			
			while(diff <= interval)
			{
				diff = Time.realtimeSinceStartup - starttime;
				
				Vector3 temp = button.LocalScale;
				temp = Vector3.Lerp(temp, to, diff/interval);
				
				button.LocalScale = temp;
				yield return null;
			}
			
			starttime = Time.realtimeSinceStartup;
			diff = Time.realtimeSinceStartup - starttime;
			while(diff <= interval)
			{
				diff = Time.realtimeSinceStartup - starttime;
				
				Vector3 temp = button.LocalScale;
				temp = Vector3.Lerp(temp, Vector3.one, diff/interval);
				
				button.LocalScale = temp;
				yield return null;
			}

			// The button stays pushed through the pop. The symbol changes only afterwards, before
			// input is re-enabled.
			button.OnRelease();

			buttonsymbols[index].sprite = sprites[tapcounts[index]];

			button.IsColl2D = true;
			if(OnAnswerCheck != null)
				OnAnswerCheck(MyExtention.IntToString(tapcounts, "d2"));
			
		}
	}
	}
