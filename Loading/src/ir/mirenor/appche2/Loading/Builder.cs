/*
 * Runs the loading screen and then opens the next page. Start stores this instance in the static
 * loadingBuilder and finds the Bg and Progress children, which must exist directly under this
 * object. build then sizes the screen from ScreenManager's page values and starts goToEditor.
 * Update spins the progress image every frame until the coroutine hides all pages and shows the
 * Menu or Editors root page, chosen by Data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Main.Managers.UiManager;
using Main.Managers.AppcheManager;
 using System;

namespace ir.mirenor.appche2.Loading
{
    public class Builder : MonoBehaviour
    {

        public static Builder loadingBuilder;
        RectTransform loadingRectTransform;
        RectTransform bgRectTransform;
        RectTransform progressRectTransform;
        
        /// <summary>
        /// Read only after the coroutine's 0.2-second wait, so it can be set any time before then.
        /// </summary>
        public object Data;

        // Start is called before the first frame update
        void Start()
        {
            loadingBuilder = this;

            loadingRectTransform = GetComponent<RectTransform>();
            bgRectTransform = loadingRectTransform.Find("Bg").GetComponent<RectTransform>();
            progressRectTransform = loadingRectTransform.Find("Progress").GetComponent<RectTransform>();
            
            build();
        }

        public void build()
        {
            // Bg is only enlarged and never shrunk below its own size; Progress below is always
            // scaled.
            if(ScreenManager.pageScale > 1.0f){
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1.0f);
            }
            
            ScreenManager.changeAnchors(progressRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(progressRectTransform, ScreenManager.ReadyPoints.Center);
            progressRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1.0f);

            loadingRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);

            StartCoroutine(goToEditor());
        }

        // Update is called once per frame
        void Update()
        {
            // 500 degrees per second around z; at 60 fps this is about 8.3 degrees a frame.
            progressRectTransform.transform.Rotate(Vector3.forward, 500.0f * Time.deltaTime);
        }

        IEnumerator goToEditor(){
            yield return new WaitForSeconds(0.2f);
            PagesManager.hideAll();


             // Any bool, true or false, opens the Menu; any other value, null included, is passed
             // on to the Editors page.
             if(Data is bool){
                PagesManager.showRootPage("ir.mirenor.appche2.Menu", true);
            }else{

                Debug.Log("loading editor");
                PagesManager.showRootPage("ir.mirenor.appche2.Editors",Data);
            }
        }
    }
}
