/*
 * Makes the cancel button respond to a click by calling cancelClick on the dialog held in
 * Builder.errorBuilder.
 */
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Error
{
	public class CancelClick : TouchBehaviour
	{
		void Start()
		{
			touchMode = TouchMode.Click;
			base.Start();
		}

		public override void onTouchUp(Vector2 touchPoint)
		{
			Builder.errorBuilder.cancelClick();
		}
	}
}
