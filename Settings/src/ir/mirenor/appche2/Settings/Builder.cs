/*
 * A settings dialog that caches its child transforms by name on Start, fits itself to the page,
 * and wires five buttons. It also shows the zoom of the board passed in Data. Publish, Save, Exit
 * and Zoom each report a string through Result and then destroy the dialog. Help opens another
 * page and leaves the dialog open. Data and Result must be set before Start runs, because build
 * reads Data and each click calls Result.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using System;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Settings
{
    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Points to the most recently started dialog.
        /// </summary>
        public static Builder settingsBuilder;
        private RectTransform rootRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform dialogRectTransform;
        private RectTransform publishRectTransform;
        private RectTransform saveRectTransform;
        private RectTransform exitRectTransform;
        private RectTransform helpRectTransform;
        private RectTransform zoomRectTransform;

        private TextMeshPro zoomTextMeshPro;

        /// <summary>
        /// Expected to be a GameObject whose first child's x scale is the current zoom.
        /// </summary>
        public System.Object Data;
        /// <summary>
        /// Receives "PUBLISH", "SAVE", "EXIT" or "ZOOM".
        /// </summary>
        public System.Action<System.Object> Result;



        private void Start()
        {
            settingsBuilder = this;


            rootRectTransform = GetComponent<RectTransform>();
            // Child names must match the hierarchy. Find returns null for a missing name, and the
            // chained GetComponent call then throws.
            bgRectTransform = rootRectTransform.Find("Hover").GetComponent<RectTransform>();
            dialogRectTransform = rootRectTransform.Find("Dialog").GetComponent<RectTransform>();


            publishRectTransform = dialogRectTransform.Find("Publish").GetComponent<RectTransform>();
            saveRectTransform = dialogRectTransform.Find("Save").GetComponent<RectTransform>();
            exitRectTransform = dialogRectTransform.Find("Exit").GetComponent<RectTransform>();
            helpRectTransform = dialogRectTransform.Find("Help").GetComponent<RectTransform>();
            zoomRectTransform = dialogRectTransform.Find("Zoom").GetComponent<RectTransform>();

            zoomTextMeshPro = zoomRectTransform.Find("Val").GetComponent<TextMeshPro>();


            build();




        }

        public void build()
        {


            // Only one of the two layers is scaled. At pageScale 1.5 the background grows to 150%
            // and the dialog stays as is; at 0.8 the dialog shrinks to 80% and the background
            // stays as is.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            // Centre anchors and pivot keep the dialog centred while it is scaled.
            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);

            if (ScreenManager.pageScale < 1)
            {
                dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }



            rootRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);

            ItemClick publishItemClick = publishRectTransform.gameObject.AddComponent<ItemClick>();
            publishItemClick.feedBack = onPublishClick;


            ItemClick saveItemClick = saveRectTransform.gameObject.AddComponent<ItemClick>();
            saveItemClick.feedBack = onSaveClick;


            ItemClick exitItemClick = exitRectTransform.gameObject.AddComponent<ItemClick>();
            exitItemClick.feedBack = onExitClick;


            ItemClick helpItemClick = helpRectTransform.gameObject.AddComponent<ItemClick>();
            helpItemClick.feedBack = onHelpClick;


            ItemClick zoomItemClick = zoomRectTransform.gameObject.AddComponent<ItemClick>();
            zoomItemClick.feedBack = onZoomClick;


            // Throws if Data is not a GameObject; null Data fails on the next line.
            GameObject board = ((GameObject)Data);

            // Only the x scale is read, so a uniform zoom is assumed. For example, 2 is shown as
            // "2.0" and 1.5 as "1.5" before conversion to Persian digits.
            float zoom= board.transform.GetChild(0).localScale.x;
            zoomTextMeshPro.text = PersianManager.toPersian(zoom.ToString("0.0"), true);


        }

        /// <summary>
        /// Result runs before Destroy, so the callback fires while the dialog still exists. If
        /// Result is null, the call throws and the dialog is not destroyed.
        /// </summary>
        public void onPublishClick()
        {
            Result("PUBLISH");
            Destroy(gameObject);
        }

        public void onSaveClick()
        {
            Result("SAVE");
            Destroy(gameObject);
        }


        public void onExitClick()
        {
            Result("EXIT");
            Destroy(gameObject);
        }


        public void onZoomClick()
        {
            Result("ZOOM");
            Destroy(gameObject);
        }


        public void onHelpClick()
        {

            PagesManager.showRootPage("ir.mirenor.appche2.Gestures");


        }



        /// <summary>
        /// Closes the dialog without calling Result.
        /// </summary>
        public override void onBackPress()
        {
            base.onBackPress();
            Destroy(gameObject);
        }


    }

}
