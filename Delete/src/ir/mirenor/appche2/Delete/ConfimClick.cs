using Main.Managers.UiManager;
using UnityEngine;
namespace ir.mirenor.appche2.Delete
{
    public class ConfimClick : TouchBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        /// <summary>
        /// Confirms through the shared dialog instance, so it acts on the most recently started
        /// dialog.
        /// </summary>
        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.deleteBuilder.onConfirm();
        }
    }
}
