/*
 * Cycles each button's symbol through the colors list. Every tap advances that button's count and
 * pops the button, then writes the count as a two-digit string into pushedkey and runs the answer
 * check with the whole list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace EscapeSystem.StoneInput
{
	public class UpStoneInputColor : UpStoneInputBase 
	{
		[SerializeField]
		private List<Color> colors;

		[SerializeField]
		private List<SpriteRenderer> buttonsymbols;

		private List<int> tapcounts = new List<int>();

		public override void Init (StoneInputAnswerCheck answercheck)
		{
			base.Init (answercheck);

			// Each symbol gets one slot, starting at count 0 and key "00".
			for (int i = 0; i < buttonsymbols.Count; i++)
			{
				tapcounts.Add(0);
				pushedkey.Add("00");
			}
		}

		public override void OnKeyDown(UpStoneButton button)
		{
			if(IsAnswer)
				return;
			
			button.IsColl2D = false;
			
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
			// PushedButton is one-based, so "03" maps to slot 2. The count wraps after the last
			// color; with three colors, taps give 1, 2, 0.
			int.TryParse(button.PushedButton, out index);
			index--;
			tapcounts[index] = tapcounts[index] < colors.Count-1 ? tapcounts[index] + 1 : 0;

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


			// The key and the color change only after the pop, and the collider comes back on
			// right after.
			pushedkey[index] =  tapcounts[index].ToString("d2");
			buttonsymbols[index].color = colors[tapcounts[index]];
			
			button.IsColl2D = true;
			
			if(OnAnswerCheck != null)
				OnAnswerCheck(pushedkey);
			
		}
	}
}
