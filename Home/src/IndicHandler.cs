/*
 * Draws the row of page dots under a slide show and keeps the highlighted dot in step with the
 * pager. The constructor detaches the two sample dots from the first scroll and keeps their
 * sprites. updateScroll must then be called for each slide show. It reads the slide count and
 * current index, rebuilds the dots and registers onIndexChange with the pager, which swaps the
 * sprites as slides change.
 */
using Main.Managers.UiManager;
using System.Collections.Generic;
using UnityEngine;

namespace ir.mirenor.appche2.Home
{
    public class IndicHandler
    {
        private PagerManager pagerManager;
        private RectTransform slideShowScroll;
        private RectTransform indicsPlace;
        public RectTransform sampleActiveIndic;
        public RectTransform sampleDeactiveIndic;
        public Sprite activeSprite;
        public Sprite deactiveSprite;
        private int slideCounts;
        private int currentIndex;


        private List<SpriteRenderer> indics = new List<SpriteRenderer>();


        public IndicHandler(RectTransform slideShowScroll)
        {
            this.slideShowScroll = slideShowScroll;
            sampleActiveIndic = slideShowScroll.Find("Indics/ActiveInc").GetComponent<RectTransform>();
            sampleDeactiveIndic = slideShowScroll.Find("Indics/DeactiveInc").GetComponent<RectTransform>();
            // The samples are detached and hidden so they stay available as clone sources without
            // showing or being counted among the dots. Builder.OnDestroy destroys them.
            sampleActiveIndic.SetParent(null);
            sampleActiveIndic.gameObject.SetActive(false);
            activeSprite = sampleActiveIndic.GetComponent<SpriteRenderer>().sprite;
            deactiveSprite = sampleDeactiveIndic.GetComponent<SpriteRenderer>().sprite;
            sampleDeactiveIndic.SetParent(null);
            sampleDeactiveIndic.gameObject.SetActive(false);
        }

        public void updateScroll(RectTransform newSlideShowScroll, PagerManager pagerManager)
        {
            this.pagerManager = pagerManager;
            slideCounts = pagerManager.contentRectTransform.childCount;
            this.slideShowScroll = newSlideShowScroll;
            indicsPlace = slideShowScroll.Find("Indics").GetComponent<RectTransform>();
            currentIndex = pagerManager.getIndex();
            addIndics();
            pagerManager.onIndexChangeListener = onIndexChange;
        }

        public void onIndexChange(int newIndex)
        {
            for (int i = 0; i < indics.Count; i++)
            {
                indics[i].sprite = deactiveSprite;
            }
            // This indexes indics directly, so newIndex must be below the slide count captured
            // when the dots were built.
            indics[newIndex].sprite = activeSprite;
        }

        public void addIndics()
        {
            indics.Clear();
            for (int i = 0; i < indicsPlace.childCount; i++)
            {
                Object.Destroy(indicsPlace.GetChild(i).gameObject);
            }

            float width = 0;
            for (int i = 0; i < slideCounts; i++)
            {
                // Each dot starts as a copy of the deactive sample, and only the one at
                // currentIndex gets the active sprite.
                RectTransform indic = Object.Instantiate<RectTransform>(sampleDeactiveIndic);
                indic.gameObject.SetActive(true);
                indic.SetParent(indicsPlace);
                Vector3 pos = indic.localPosition;
                // Dots sit side by side with a 12-unit gap. With 20-wide dots, dot 2 goes at x =
                // 2*20 + 24 = 64, and three dots give a width of 64 + 20 = 84.
                pos = new Vector3(i * indic.sizeDelta.x + (i * 12), pos.y, pos.z);
                indic.localPosition = pos;
                width = pos.x + indic.sizeDelta.x;
                SpriteRenderer spriteRenderer = indic.GetComponent<SpriteRenderer>();
                if (i == currentIndex)
                {
                    spriteRenderer.sprite = activeSprite;
                }
                indics.Add(spriteRenderer);
            }
            indicsPlace.sizeDelta = new Vector2(width, indicsPlace.sizeDelta.y);
            // This centres the row in the slide show. For example, a 300-wide scroll and an
            // 84-wide row give an x of 150 - 42 = 108.
            indicsPlace.anchoredPosition = new Vector2(slideShowScroll.sizeDelta.x / 2 - indicsPlace.sizeDelta.x / 2, indicsPlace.anchoredPosition.y);
        }

    }
}
