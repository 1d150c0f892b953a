/*
 * Marks its object so MouseManager stops scanning further raycast hits.
 */
namespace Main.Managers.UiManager {
    public class BlockTouch:TouchBehaviour {
        void Start() {
            touchMode = TouchMode.Block;
            base.Start();
        }
    }
}
