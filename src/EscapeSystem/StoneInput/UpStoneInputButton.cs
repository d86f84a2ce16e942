/*
 * Turns taps on stone buttons into a key list: OnKeyDown starts IScale, which pops the button to
 * 1.1 and back, then appends the button's PushedButton to pushedkey and may run the answer check.
 * InputType sets the tap style, AddType sets how repeated keys are handled, and OKEnable sets when
 * the check runs. KeyInit resets the buttons and pushedkey on enable and after Err.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace EscapeSystem.StoneInput
{
	public class UpStoneInputButton : UpStoneInputBase 
	{
		[SerializeField]
		private InputType inputtype;

		[SerializeField]
		private OKEnable okenable;

		[SerializeField]
		private AddType addtype;
		private enum InputType
		{
			Normal,
			Toggle
		}

		private enum OKEnable
		{
			ON,
			OFF
		}

		private enum AddType
		{
			None,
			Add
		}

		private void OnEnable()
		{
			KeyInit();
		}

		public override void Init (StoneInputAnswerCheck answercheck)
		{
			base.Init (answercheck);
		
		}
			
		private void KeyInit()
		{
			buttons.ForEach(delegate(UpStoneButton button) 
				{
					button.OnRelease();
					button.IsColl2D = true;
					button.IsSwitch = false;
				});
			pushedkey.Clear();
		}

		/// <summary>
		/// Shows the OK button pushed for 0.1 seconds, then releases it.
		/// </summary>
		private IEnumerator IOKButtonRelease(UpStoneButton button)
		{
			button.OnPush();
			yield return new WaitForSeconds(0.1f);
			button.OnRelease();
		}

		protected override IEnumerator IScale(UpStoneButton button) 
		{
			float starttime = Time.realtimeSinceStartup;
			float diff = Time.realtimeSinceStartup - starttime;
			float interval = 0.025f;
			Vector3 to = new Vector3(1.1f, 1.1f, 1.1f);
			
			// Vector3.Lerp clamps its fraction to 1, so once diff passes 0.025 seconds the scale
			// lands on the target. realtimeSinceStartup keeps the pop running when timeScale is 0.
			while(diff <= interval)
			{
				diff = Time.realtimeSinceStartup - starttime;
				
				Vector3 temp = button.LocalScale;
				temp = Vector3.Lerp(temp, to, diff/interval);
				
				button.LocalScale = temp;
				yield return null;
			}

			// Toggle buttons flip at the peak of the pop, so each tap switches the button between
			// lit and unlit.
			if(inputtype == InputType.Toggle)
			{
				button.IsSwitch = !button.IsSwitch;
			
				if(button.IsSwitch)
				{
					button.OnPush();
				}
				else
				{
					button.OnRelease();
				}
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
			
			if(inputtype == InputType.Normal)
			{
				button.IsColl2D = true;
				button.OnRelease();
			}
			// With AddType.None a key is stored once, so tapping "2" twice gives ["2"]; with Add
			// it gives ["2", "2"].
			if(!pushedkey.Contains(button.PushedButton) || addtype == AddType.Add)
				pushedkey.Add(button.PushedButton);
			// With OKEnable.ON the check waits for OnOK instead.
			if(OnAnswerCheck != null && okenable == OKEnable.OFF)
				OnAnswerCheck(pushedkey);
			
		}


		
		public override void OnKeyDown(UpStoneButton button)
		{
			if(IsAnswer)
				return;
			
			if(!AudioController.IsPlaying("Input_button"))
				AudioController.Play("Input_button");
			
			button.IsColl2D = false;
			if(inputtype == InputType.Normal)
			{
				button.OnPush();
			}
			
			StartCoroutine(IScale(button));
		}
		public override void OnOK(UpStoneButton button)
		{
			// A tap that lands while the OK button still reports IsPushed is ignored.
			if(IsAnswer || button.IsPushed)
				return;

			StartCoroutine(IOKButtonRelease(button));

			if(OnAnswerCheck != null)
				OnAnswerCheck(pushedkey);
		}
		public override void OnKeyRelease(UpStoneButton button)
		{
			if(IsAnswer)
				return;
			
			isdragover = false;
		}
		public override void OnKeyDragOver(UpStoneButton button)
		{
			if(inputtype == InputType.Normal)
			{
				button.OnRelease();	
			}
			
			isdragover = true;
		}

		public override void Err()
		{
			base.Err ();
			KeyInit();
		}
	}
}
