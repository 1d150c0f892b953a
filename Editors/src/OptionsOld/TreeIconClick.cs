/*
 * A click handler that, when a touch is released, shows the root page named
 * ir.mirenor.appche2.Tree for pageRoot and passes no result callback.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;
namespace ir.mirenor.appche2.Editors.OptionsOld {
public class TreeIconClick : TouchBehaviour
{
    public GameObject pageRoot;

    // Start is called before the first frame update
    void Start()
    {       
        touchMode = TouchMode.Click;
        base.Start();
    }

    public override void onTouchUp(Vector2 touchPoint){ 
        PagesManager.showRootPage("ir.mirenor.appche2.Tree",pageRoot,null);
    }
}
}
