/*
 * Sets a CanvasGroup's alpha to one of two configured values, On for true and Off for false.
 */
using UnityEngine;

namespace ValviRio.KingsBird.UI
{
	public class ChangeAlphaOnBool : MonoBehaviour
	{
		[SerializeField] CanvasGroup Group;
		[SerializeField] float Off;
		[SerializeField] float On;

		public void OnChanged(bool value)
		{
			if (value)
				Group.alpha = On;
			else
				Group.alpha = Off;
		}
	}
}
