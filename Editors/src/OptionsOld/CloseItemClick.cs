/*
 * A click handler that, when a touch is released, asks the builder's options manager to close the
 * item of the type set in its optionType field.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.OptionsOld
{
    public class CloseItemClick : TouchBehaviour
    {
        public OptionsManager.OptionType optionType;

        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.editorsBuilder.optionsManager.closeItemClick(optionType);
        }
    }
}
