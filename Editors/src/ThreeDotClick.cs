/*
 * A footer touch handler that, when a touch is released, shows the root page named
 * ir.mirenor.appche2.Settings for pageGameObject. It passes onSettingsResult along as the callback
 * for that page's result.
 */
using System;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors
{
    public class ThreeDotClick : FooterTouch
    {
        public Action<dynamic> onSettingsResult;
        public GameObject pageGameObject;

        // Start is called before the first frame update
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            PagesManager.showRootPage("ir.mirenor.appche2.Settings", pageGameObject, onSettingsResult);
        }
    
    }
}
