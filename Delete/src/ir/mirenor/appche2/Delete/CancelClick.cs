/*
 * Sets click mode before the base Start runs, then on release cancels whichever dialog
 * deleteBuilder holds at that moment.
 */
using Main.Managers.UiManager;
using UnityEngine;
namespace ir.mirenor.appche2.Delete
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
            Builder.deleteBuilder.onCancel();
        }
    }
}
