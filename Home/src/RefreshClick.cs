/*
 * Tapping the error panel's Circle, which HomeOnliner attaches this handler to, requests the home
 * data again.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Home
{
    public class RefreshClick : TouchBehaviour
    {

        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.homeBuilder.homeOnliner.loadHomeData();
        }
    }
}
