/*
 * Swaps a keypad button between its normal and pushed objects, and reads the button's number from
 * the object name.
 */
using UnityEngine;

namespace TenkeyBase
{
	public class Tenkey2DButton : MonoBehaviour 
	{
		public int Number { get; protected set; }
		[SerializeField]
		protected GameObject normal;
		
		[SerializeField]
		protected GameObject push;
		
		public bool IsNormal
		{
			get
			{
				return normal.activeSelf;
			}
			set
			{
				normal.SetActive(value);
			}
		}
		public bool IsPush
		{
			get
			{
				return push.activeSelf;
			}
			set
			{
				push.SetActive(value);
			}
		}
		/// <summary>
		/// The button starts in the normal state. A name that does not parse gives Number 0.
		/// </summary>
		public virtual void Init()
		{
			if(!normal.activeSelf)
				normal.SetActive(true);
			
			if(push.activeSelf)
				push.SetActive(false);

			int number = 0;
			int.TryParse(gameObject.name, out number);
			Number = number;
		}
		/// <summary>
		/// Plays the key sound on both press and release.
		/// </summary>
		public void ButtonSwitch(bool ispush)
		{
			AudioController.Play("Tenkey_Btn");

			IsNormal = !ispush;
			IsPush = ispush;
		}
	}
}
