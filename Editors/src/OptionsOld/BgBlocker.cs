/*
 * Sets its touch mode to Block, then runs the base Start.
 */
using Main.Managers.UiManager;

namespace ir.mirenor.appche2.Editors.OptionsOld
{
    public class BgBlocker : TouchBehaviour
    {
        void Start()
        {
            touchMode = TouchMode.Block;
            base.Start();
        }
    }
}
