/*
 * Runs a yes/no confirmation dialog. Start stores this instance in the static deleteBuilder, finds
 * the child transforms by fixed names, and attaches the Cancel and Confirm click handlers. It then
 * shows Data as Persian text and fits the dialog to the page. The click handlers reach the dialog
 * only through deleteBuilder, so if two dialogs are alive, the one that started last receives
 * every click. Either choice destroys the object and passes true or false to Result.
 */
using Main;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using TMPro;
using UnityEngine;
namespace ir.mirenor.appche2.Delete
{
    public class Builder : AppcheBehaviour
    {
        public static Builder deleteBuilder;

        RectTransform bgRectTransform;
        RectTransform dialogRectTransform;
        RectTransform deleteRectTransform;
        RectTransform footerRectTransform;
        RectTransform cancelRectTransform;
        RectTransform confirmRectTransform;

        TextMeshPro descTextMeshPro;
        public object Data;
        /// <summary>
        /// Assign this before the user can press a button, because onConfirm and onCancel call it
        /// without a null check.
        /// </summary>
        public System.Action<object> Result;

        void Start()
        {
            deleteBuilder = this;
            deleteRectTransform = GetComponent<RectTransform>();

            bgRectTransform = deleteRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = deleteRectTransform.Find("Dialog").GetComponent<RectTransform>();
            footerRectTransform = deleteRectTransform.Find("Dialog/Footer").GetComponent<RectTransform>();
            cancelRectTransform = footerRectTransform.Find("Cancel").GetComponent<RectTransform>();
            confirmRectTransform = footerRectTransform.Find("Confirm").GetComponent<RectTransform>();

            descTextMeshPro = dialogRectTransform.Find("Body/Desc").GetComponent<TextMeshPro>();

            cancelRectTransform.gameObject.AddComponent<CancelClick>();
            confirmRectTransform.gameObject.AddComponent<ConfimClick>();
           
            // The background is enlarged only when pageScale is above 1, so it is never shrunk.
            // The dialog below takes pageScale as it is.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale,1);
            }

            // Appending string.Empty turns a null Data into an empty string before conversion.
            descTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(Data + string.Empty, true);
            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Left, ScreenManager.ReadyPoints.Left);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Left);
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            deleteRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

        public void onConfirm()
        {
            // Unity's Destroy takes effect at the end of the frame, so Result still runs on a live
            // component.
            Destroy(gameObject);
            Result(true);
        }
        public override void onBackPress()
        {
            onCancel();
        }
        public void onCancel()
        {
            Destroy(gameObject);
            Result(false);
        }
    }
}
