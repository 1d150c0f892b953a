/*
 * Touch handler on the image option buttons: it runs in click mode and, on release, passes its
 * click type to the shared image options manager reached through Builder.
 */
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.OptionsOld.Image
{
    public class ImageOptionClick : TouchBehaviour
    {
        public ImageOpenManager.ImageClickType imageClickType;

        private void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.editorsBuilder.optionsManager.imageOpenManager.onImageOpenClick
                (imageClickType);
        }
    }
}
