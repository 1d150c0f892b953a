/*
 * A touch handler in click mode that invokes the feedBack callback when the touch is released.
 */
using Main.Managers.UiManager;
using System;
using UnityEngine;

namespace ir.mirenor.appche2.Settings
{
    public class ItemClick : TouchBehaviour
    {


        public Action feedBack;


        private void Start()
        {
            // Set before base.Start so the base setup uses click mode.
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // Throws if feedBack is unassigned.
            feedBack();
        }




    }

}
