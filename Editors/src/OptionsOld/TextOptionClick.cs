/*
 * Click-mode touch handler that, on release, forwards its configured text click type to the shared
 * text options manager through Builder.
 */
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.OptionsOld
{
    public class TextOptionClick : TouchBehaviour
    {
        public TextOpenManager.TextClickType textClickType;

        private void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.editorsBuilder.optionsManager.textOpenManager.onTextOpenClick(textClickType);
        }
    }
}
