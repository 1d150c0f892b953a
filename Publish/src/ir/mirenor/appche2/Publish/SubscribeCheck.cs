/*
 * Shows the user's subscription status on the publish intro panel and exposes it through
 * isPurchased. The constructor finds the child elements, wires the subscribe button and runs an
 * offline lookup. Every lookup reports to onResult, which sets the text and then the colour and
 * layout through showActive or showButton. A button tap runs an online lookup; when that finds no
 * active subscription, the subscribe process page is opened, and a true result from that page
 * triggers one more online lookup.
 */
using Main.Managers.AppcheManager;
using StreamingAsset.Unity.Main.Src.Managers.FinanceManager;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Publish
{
    public class SubscribeCheck
    {
        readonly RectTransform introRectTransform;
        RectTransform subsRectTransform;
        TextMeshPro subsDesc;
        RectTransform subsButton;
        RectTransform descBgButton;
        SpriteRenderer spriteRendererBg;
        RectTransform loadingRectTransform;
        Color errorColor=new Color(0.56f, 0.04f, 0.71f);
        Color activeColor=new Color(0.26f, 0.6f, 0.21f);
        private bool buttonEnable;
        private bool initFinished;
        public bool isPurchased;
        /// <summary>
        /// Tells onResult whether the result came from a button-triggered online lookup; only then
        /// does a non-positive result open the subscribe process page.
        /// </summary>
        private bool isOfflineCheck;
        private float buttonBgX=236f;
        private float buttonBgWidth=411;
        private float noBgX;
        private float noBgWidth=647;

        public SubscribeCheck(RectTransform introRectTransform)
		{
            this.introRectTransform = introRectTransform;

            subsRectTransform = (RectTransform)introRectTransform.Find("Details");
            subsDesc = subsRectTransform.GetComponent<TextMeshPro>();

            descBgButton = (RectTransform)introRectTransform.Find("Bg");
            spriteRendererBg = descBgButton.GetComponent<SpriteRenderer>();
            subsButton = (RectTransform)introRectTransform.Find("SubsButton");
            loadingRectTransform = (RectTransform)introRectTransform.Find("Loading");

            SubsButtonClick component=subsButton.gameObject.AddComponent<SubsButtonClick>();
            component.onSubsClick = onSubsClick;

            checkSubs();
            initFinished = true;
        }

        public void checkSubs()
		{
            // Set before the lookup starts because onResult reads it, possibly before this call
            // returns.
            isOfflineCheck = true;
            SubscribeManager.getSubscribeOffline(onResult);
        }

        public void onSubsClick()
        {
            isOfflineCheck = false;
            // The loading indicator replaces the button until onResult hides it.
            loadingRectTransform.gameObject.SetActive(true);
            subsButton.gameObject.SetActive(false);
            SubscribeManager.getSubscribeOnline(onResult);
        }

        public void onResult(string type, int dayRemains)
        {
            loadingRectTransform.gameObject.SetActive(false);
            // A positive count means an active subscription and zero means none; a negative count
            // shows the type string itself as the message.
            if (dayRemains>0)
            {
                isPurchased = true;
                subsDesc.text =PersianManager.toPersian("شما دارای "+dayRemains + " روز اشتراک فعال هستید");
                showActive();
                // Returning here means an active subscription never opens the subscribe process
                // page.
                return;
            }
			else if (dayRemains == 0)
            {
                isPurchased = false;
                subsDesc.text = PersianManager.toPersian("شما دارای اشتراک فعال نیستید");
                showButton();
            }
			else if (dayRemains < 0)
            {
                isPurchased = false;
                subsDesc.text = PersianManager.toPersian(type);
                showButton();
            }
            if (!isOfflineCheck)
                PagesManager.showRootPage("ir.mirenor.appche2.SubscribeProcess",null,onProcessResult);
        }

        public void showActive()
        {
            subsButton.gameObject.SetActive(false);
            buttonEnable = false;
            subsDesc.color = activeColor;
            // Without the button, the background moves to noBgX (0) and widens to 647, and the
            // text box is sized and placed to match it.
            descBgButton.anchoredPosition = new Vector2(noBgX, descBgButton.anchoredPosition.y);
            spriteRendererBg.size=new Vector2(noBgWidth,spriteRendererBg.size.y);
            subsRectTransform.sizeDelta = spriteRendererBg.size;
            subsRectTransform.anchoredPosition = descBgButton.anchoredPosition;
        }

		public void showButton()
        {
            subsButton.gameObject.SetActive(true);
            buttonEnable = true;
            subsDesc.color = errorColor;
            // With the button shown, the background shifts to x 236 and narrows to 411, leaving
            // room for the button beside the text.
            descBgButton.anchoredPosition = new Vector2(buttonBgX, descBgButton.anchoredPosition.y);
            spriteRendererBg.size = new Vector2(buttonBgWidth, spriteRendererBg.size.y);
            subsRectTransform.sizeDelta = spriteRendererBg.size;
            subsRectTransform.anchoredPosition = descBgButton.anchoredPosition;
        }

        public void onProcessResult(object result)
		{
            if ((bool)result)
			{
                // The flag is set so the follow-up result only updates the panel and does not open
                // the process page a second time.
                isOfflineCheck = true;
                SubscribeManager.getSubscribeOnline(onResult);
			}
		}
    }
}
