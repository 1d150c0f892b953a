/*
 * On touch release, a slide of type link opens its data path through AndroidManager, and a
 * category slide opens the plugin listing page with its data; any other type does nothing.
 */
using Main.Managers.UiManager;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;

namespace ir.mirenor.appche2.Home
{
	public class SlideShowItemClick : TouchBehaviour
	{

		public JObject slideShowData;

		void Start () 
		{
			this.touchMode = TouchMode.Click;

			base.Start();
		}

		public override void onTouchUp(Vector2 touchPoint)
		{
			if(this.slideShowData["type"].Value<string>().Equals("link"))
			{
				AndroidManager.openLink(this.slideShowData["data"]["path"].Value<string>());
			}
			if(this.slideShowData["type"].Value<string>().Equals("category"))
			{
				PagesManager.showRootPage("ir.mirenor.appche2.MorePlugins",this.slideShowData["data"].Value<JObject>());
			}
		}
	}
}
