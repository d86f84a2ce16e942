/*
 * Sets up one "00" key per button and pops a button with a sound on each tap. Taps are ignored
 * once the answer is found, and DragEnd only sets a flag.
 */
using UnityEngine;
namespace EscapeSystem.StoneInput
{
	public class UpStoneInputSwitch : UpStoneInputBase 
	{
		private bool isdragend;

		public override void Init (StoneInputAnswerCheck answercheck)
		{
			base.Init (answercheck);
			for (int i = 0; i < buttons.Count; i++)
			{
				pushedkey.Add("00");
			}
		}

		public override void OnKeyDown(UpStoneButton button)
		{
			if(IsAnswer)
				return;
			
			if(!AudioController.IsPlaying("Input_button"))
				AudioController.Play("Input_button");
			
			StartCoroutine(IScale(button));
		}
		public override void OnKeyRelease(UpStoneButton button)
		{
			if(IsAnswer)
				return;
		
		}
		
		public void DragEnd()
		{
			isdragend = true;
		}
	}
	}
