using UnityEngine;

namespace ir.mirenor.appche2.Editors.Footer
{
    public class FooterManager : MonoBehaviour
    {
        private RectTransform threeDotRectTransform;
    
        // Start is called before the first frame update
        void Start()
        {
            // A missing "Dots" child makes Find return null, and the next line then throws.
            threeDotRectTransform = (RectTransform)transform.Find("Dots");
            // The click handler is attached at runtime, not in the scene.
            threeDotRectTransform.gameObject.AddComponent<ThreeDotClick>();
        
        }
    }
}
