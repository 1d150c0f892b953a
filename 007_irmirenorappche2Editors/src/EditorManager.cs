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
    /// A footer touch an earlier editor may have left on PageBars; the Builder removes it.
    /// </summary>
    public class FooterTouch : MonoBehaviour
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
