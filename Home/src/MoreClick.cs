/*
 * Tapping a row's More element hides the home screen and opens MorePlugins with that row's data.
 * When the page returns, needRefresh shows home again and reloads its data only if the result is
 * true.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ir.mirenor.appche2.Home
{
    public class MoreClick : TouchBehaviour
    {
        public JObject rowJObject;
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.homeBuilder.gameObject.SetActive(false);
            PagesManager.showRootPage("ir.mirenor.appche2.MorePlugins", rowJObject, needRefresh);
        }

        public void needRefresh(object result)
        {
            Builder.homeBuilder.gameObject.SetActive(true);
            if ((bool)result)
            {
                Builder.homeBuilder.homeOnliner.loadHomeData();
            }
        }

    }
}
