/*
 * Adds a text display to the 2D keypad. Each digit appends its string from labels to the shown
 * label, and clear removes the last character. The display is hidden while a lamp is shown and
 * during the error flash.
 */
using UnityEngine;
using System.Collections;
using TenkeyBase;

namespace TenkeyBase
{
	public class Tenkey2D : Tenkey2DBase 
	{
		[SerializeField]
		private UILabel display_label;
	
		[SerializeField]
		private System.Collections.Generic.List<string> labels;
		private string label;
		
		public override void OnTenKey(UIBasicSprite key)
		{
			// Input stops once the shown text is displaycount characters long.
			if(displaycount == display_label.text.Length)
				return;

			AudioController.Play("Tenkey_Btn");

			base.OnTenKey(key);

			int number = 0;
			int.TryParse(key.cachedGameObject.name, out number);
			
			// labels is indexed by the key's number, so it needs an entry for each key name.
			label = PublicMethod.StringBuild(label, labels[number]);
			
			display_label.text = label;
		}
		protected override IEnumerator ITenkeyErrActive()
		{
			AudioController.Play("Tenkey_Btn");

			NGUIExtention.SetActive(display_label, false);
			yield return StartCoroutine(base.ITenkeyErrActive());
			NGUIExtention.SetActive(display_label, true);
		}
		public override void PushedKeyClear()
		{
			base.PushedKeyClear();
			label = string.Empty;
			display_label.text = label;
		}
		public override void OnClearKey()
		{
			AudioController.Play("Tenkey_Btn");

			base.OnClearKey();
			if(string.IsNullOrEmpty(label))
				return;
			
			if(label.Length >= 1)
				label = label.Remove(label.Length-1);
			
			display_label.text = label;
		}


		protected override void OnEnable ()
		{
			base.OnEnable ();
			// While the success info is shown, the label stays hidden.
			if(!tenkeysysteminfo[(int)TenkeySystemInfo.Success].activeSelf)
			{
				NGUIExtention.SetActive(display_label, true);
			}
		}

		public override void SetLampActive (TenkeySystemInfo index, bool isactive)
		{
			base.SetLampActive (index, isactive);
			// This hides the display for any lamp change, including switching a lamp off; OnEnable
			// shows it again.
			NGUIExtention.SetActive(display_label, false);
		}
	}
}
