// The Sample1 template's Builder: the page the editor makes from this template runs it.
namespace ir.mirenor.appche2.templates.Sample1 {
    public class Builder : UnityEngine.MonoBehaviour {
        void Start() { UnityEngine.Debug.Log("template Sample1 started"); }
    }
}
