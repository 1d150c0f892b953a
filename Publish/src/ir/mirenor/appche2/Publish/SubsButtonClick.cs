/*
 * Touch handler for the subscribe button that calls the onSubsClick delegate on each tap;
 * SubscribeCheck sets that delegate when it adds this component.
 */
using System;
using Main.Managers.UiManager;

namespace ir.mirenor.appche2.Publish
{
    public class SubsButtonClick:TouchBehaviour
    {
        public Action onSubsClick;
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(UnityEngine.Vector2 touchPoint)
        {
            onSubsClick.Invoke();
        }
    }
}
