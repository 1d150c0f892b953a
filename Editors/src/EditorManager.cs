using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors
{
    /// <summary>
    /// Marks the editor frame and the page it is editing.
    /// </summary>
    public class EditorManager : MonoBehaviour
    {
        public GameObject currentPage;
    }

    /// <summary>
    /// The touch on PageBars (ThreeDotClick): the Builder removes the one an earlier editor left there.
    /// </summary>
    public class FooterTouch : TouchBehaviour
    {
    }

    public class ShaderManager
    {
        /// <summary>
        /// The shader that hides the editor background inside the page's bounds.
        /// </summary>
        public static string spriteMaskShader = "Custom/SpriteMask";
    }
}
