/*
 * Shows an error dialog with two lines of text and a cancel button. On Start it stores itself in a
 * static field and finds its parts by child path. It then attaches CancelClick to the button and
 * calls build to lay out and fill the dialog. Data must already hold a List<string> by then.
 * Cancelling or pressing back reports "CANCEL" through Result and destroys the dialog.
 */
using System;
using Main.Managers.AppcheManager;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using Main.Managers.UiManager;


namespace ir.mirenor.appche2.Error
{
	
	public class Builder : AppcheBehaviour
	{
		/// <summary>
		/// Holds the most recently started instance, and CancelClick reaches the dialog through it.
		/// </summary>
		public static Builder errorBuilder;
		private RectTransform errorRectTransform;
		private RectTransform bgRectTransform;
		private RectTransform dialogRectTransform;
		private TextMeshPro line1TextMeshPro;
		private TextMeshPro line2TextMeshPro;
		private RectTransform cancelRectTransform;
		
		public object Data;
		public Action<object> Result;
		
		void Start()
		{
			errorBuilder = this;
			errorRectTransform = GetComponent<RectTransform>();
			bgRectTransform = errorRectTransform.Find("Bg").GetComponent<RectTransform>();
			dialogRectTransform = errorRectTransform.Find("Dialog").GetComponent<RectTransform>();
			cancelRectTransform = dialogRectTransform.Find("Footer/Cancel").GetComponent<RectTransform>();
			line1TextMeshPro = dialogRectTransform.Find("Body/Desc1").GetComponent<TextMeshPro>();
			line2TextMeshPro = dialogRectTransform.Find("Body/Desc2").GetComponent<TextMeshPro>();
			cancelRectTransform.gameObject.AddComponent<CancelClick>();
			build();
		}
		
		public void build()
		{
			// The background is enlarged only when pageScale is above 1, while the dialog below is
			// scaled in every case.
			if(ScreenManager.pageScale > 1)
			{
				bgRectTransform.localScale = new Vector3(ScreenManager.pageScale,ScreenManager.pageScale,1);
			}

			ScreenManager.changeAnchors(dialogRectTransform,ScreenManager.ReadyPoints.Center,ScreenManager.ReadyPoints.Center);
			ScreenManager.changePivot(dialogRectTransform,ScreenManager.ReadyPoints.Center);
			dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
			errorRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
			// The cast throws if Data is not a List<string>, and the indexing below throws if the
			// list has fewer than two entries.
			List<string> dataList = (List<string>)Data;
			// Appending String.Empty turns a null entry into an empty string before conversion.
			line1TextMeshPro.text = PersianManager.toPersian(dataList[0] + String.Empty, false);
			line2TextMeshPro.text = PersianManager.toPersian(dataList[1] + String.Empty, false);
		}

		public void cancelClick()
		{
			// Result must be assigned by whoever opens the dialog, or this call throws.
			Result("CANCEL");
			Destroy(gameObject);
		}
		
		public override void onBackPress()
		{
			// The base handling runs before the result is reported and the object is destroyed.
			base.onBackPress();
			Result("CANCEL");
			Destroy(gameObject);
		}
	}
}
