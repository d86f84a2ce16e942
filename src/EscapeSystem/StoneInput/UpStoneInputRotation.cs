/*
 * Rotates dial buttons in 45-degree steps. OnButtonDown advances a button's count from 0 to 7 and
 * wraps it, then tweens the button to count times 45 degrees. TweenFinish snaps the final angle,
 * re-enables input and passes all counts to the answer check.
 */
using UnityEngine;
using System.Collections.Generic;
namespace EscapeSystem.StoneInput
{
	public class UpStoneInputRotation : MonoBehaviour
	{
		protected AnswerCheck OnAnswerCheck;
		public bool IsAnswer { get; set; }

		private List<int> bits = new List<int>(){1, 2, 4, 8, 16, 32, 64, 128, 256};
		private List<int> tapcounts = new List<int>();
		private List<int> bitflags = new List<int>();

		private List<RotationButton> rotebuttons = new List<RotationButton>();

		public void Init(AnswerCheck answercheck)
		{
			OnAnswerCheck = answercheck;
			// Buttons are collected once here, and each button's Index minus one must fall within
			// this list.
			List<RotationButton> temps = transform.GetAllChildren<RotationButton>(true);
			temps.ForEach(delegate(RotationButton temp) {
				rotebuttons.Add(temp);
			});
			for (int i = 0; i < rotebuttons.Count; i++) 
			{
				rotebuttons[i].SetFinishEvent(TweenFinish);
				tapcounts.Add(0);
				bitflags.Add(bits[0]);
			}
		}

		public void OnButtonDown(RotationButton button)
		{
			if(IsAnswer)
				return;

			button.IsColl = false;
			int index = button.Index - 1;
			tapcounts[index] = tapcounts[index] < 7 ? tapcounts[index] + 1 : 0;
			
			button.Tweener.from = button.LocalRota.eulerAngles;

			if(tapcounts[index] != 0)
			{
				button.Tweener.to = Quaternion.Euler(0, 0, tapcounts[index] * 45).eulerAngles;
			}
			else
			{
				// On the wrap from 7 to 0, the target of 315 gets 45 added, giving 360, so the
				// dial keeps turning forward. TweenFinish then sets the angle to 0.
				button.Tweener.to += Vector3.forward * 45;
			}
			
			bitflags[index] = bits[tapcounts[index]];
			
			if(!AudioController.IsPlaying("Input_button"))
				AudioController.Play("Input_button");
			
			button.Play();
		}

		private void TweenFinish(RotationButton button)
		{
			if(IsAnswer)
			{
				button.IsColl = false;
				return;
			}

			button.IsColl = true;
			button.Reset();


			int index = button.Index - 1;

			if(tapcounts[index] != 0)
			{
				button.LocalRota = Quaternion.Euler(button.Tweener.to);
			}
			else
			{
				button.LocalRota = Quaternion.Euler(Vector3.zero);
			}

			OnAnswerCheck(tapcounts);
		}
	}
}
