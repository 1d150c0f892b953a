// The Sample2 template's Builder: the page the editor makes from this template runs it.
namespace ir.mirenor.appche2.templates.Sample2 {
    public class Builder : UnityEngine.MonoBehaviour {
        void Start() { UnityEngine.Debug.Log("template Sample2 started"); }
    }
}
