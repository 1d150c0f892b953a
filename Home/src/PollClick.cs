/*
 * Opens the poll page from a plain click on this object, reusing the same touch setup as the other
 * home buttons.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Home
{
    /// <summary>
    /// A tap opens the poll page.
    /// </summary>
    public class PollClick : TouchBehaviour
    {
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint)
        {
            // No result callback is passed, unlike the More and Download pages, so closing the
            // poll does not reload the home data.
            PagesManager.showRootPage("ir.mirenor.appche2.Poll");
        }
    }
}
