/*
 * Builds the home screen's scrollable content from a JSON home description: a slide show at the
 * top, then rows of plugin items, all cloned from template objects found under the scroll view's
 * Content. The constructor pulls those templates out of Content and hides them, so show can wipe
 * Content with clearHome and rebuild it on every call. show stacks the rows top to bottom and
 * sizes Content to fit. Rows whose category is DOWNLOAD are filled from plugin folders on disk
 * through getTwoNewDownload instead of from the JSON.
 */
using System.Collections.Generic;
using Main.Managers.UiManager;
using UnityEngine;
using Random=UnityEngine.Random;
using TMPro;
using Newtonsoft.Json.Linq;
using Main.Managers.AppcheManager;
using StreamingAsset.Unity.Main.Src.Managers.ServerManager;
using System.Linq;
using System;
using System.IO;

namespace ir.mirenor.appche2.Home
{
	public class ShowItems
	{

		public RectTransform scrollView;

		public RectTransform scrollContent;

		/// <summary>
		/// Inactive templates detached from Content in the constructor; the get methods instantiate
		/// clones of them.
		/// </summary>
		public RectTransform sampleSlideShow;
		public RectTransform sampleSlideShowItem;

		public RectTransform samplePluginRow;
		public RectTransform samplePluginItem;

		public IndicHandler indicHandler;

		private VerticallScroller verticallScroller;

		public ShowItems (RectTransform scrollView)
		{
			this.scrollView = scrollView;

			this.scrollContent = scrollView.Find ("Content").GetComponent<RectTransform> ();

			this.verticallScroller = this.scrollContent.gameObject.AddComponent<VerticallScroller> ();
			this.verticallScroller.init (this.scrollView);


			// The scroll view needs Content/SlideShow/Content/Item and Content/PluginRow/Item;
			// Find returns null for a missing one and the chained GetComponent then throws.
			this.sampleSlideShow = this.scrollContent.Find ("SlideShow").GetComponent<RectTransform> ();
			this.sampleSlideShowItem = this.sampleSlideShow.Find ("Content/Item").GetComponent<RectTransform> ();

			this.samplePluginRow = this.scrollContent.Find ("PluginRow").GetComponent<RectTransform> ();
			this.samplePluginItem = this.samplePluginRow.Find ("Item").GetComponent<RectTransform> ();


			// Detaching the templates keeps clearHome from destroying them. The item templates
			// also leave their parent templates, so cloned slide shows and rows start without a
			// stray item.
			this.sampleSlideShow.SetParent (null);
			this.sampleSlideShow.gameObject.SetActive (false);

			this.sampleSlideShowItem.SetParent (null);
			this.sampleSlideShowItem.gameObject.SetActive (false);

			this.samplePluginRow.SetParent (null);
			this.samplePluginRow.gameObject.SetActive (false);

			this.samplePluginItem.SetParent (null);
			this.samplePluginItem.gameObject.SetActive (false);

			this.indicHandler = new IndicHandler (this.sampleSlideShow);
		}

		public void show(JObject homeData)
		{
			this.clearHome ();

			float totalHeight = 0;


			//------- show slideShow
			JArray slideShowData = homeData["slideshows"].Value<JArray>();

			RectTransform slideShow = getSlideShow (slideShowData);
			slideShow.SetParent (this.scrollContent);
			slideShow.localPosition = new Vector3 (0,0,slideShow.localPosition.z);
			slideShow.localScale = new Vector3 (1, 1, 1);
			totalHeight = slideShow.sizeDelta.y;


			//------- show rows
			JArray rows = homeData["rows"].Value<JArray> ();

			float marginTop = 33;

			// currentHeight is the top edge of the next row, measured down from Content's top.
			// With a slide show of height 400 and one row of height 500, the row goes to y -433
			// and totalHeight ends at 400 + 33 + 500 + 33 = 966.
			float currentHeight = marginTop + slideShow.sizeDelta.y ;

			for (int i = 0; i < rows.Count; i++)
			{
				JObject row_i = rows[i].Value<JObject>();
				string categoryId = row_i["categoryId"].Value<string>();
				if(categoryId.Equals("DOWNLOAD"))
				{
					// A DOWNLOAD row gets a fixed Persian title and has its items replaced by up
					// to two installed plugins, then is built in downloaded mode.
					row_i["title"] = "قالب‌های دانلود شده";
					row_i["items"] = this.getTwoNewDownload();
					RectTransform downloadRowRect = this.getRow(row_i, true);
					downloadRowRect.SetParent(this.scrollContent);

					ScreenManager.changeY(downloadRowRect,0-currentHeight);
					downloadRowRect.localScale = new Vector3(1,1,1);
					downloadRowRect.localPosition = new Vector3(26,downloadRowRect.localPosition.y,downloadRowRect.localPosition.z);
					totalHeight+=marginTop+downloadRowRect.sizeDelta.y;
					currentHeight+=marginTop+downloadRowRect.sizeDelta.y;

					continue;
				}
				// POLL rows are skipped and take no space.
				if(categoryId.Equals("POLL"))
				{
					continue;
				}

				RectTransform rowRect = this.getRow(row_i, false);
				rowRect.SetParent(this.scrollContent);

				ScreenManager.changeY(rowRect,-currentHeight);
				rowRect.localScale = new Vector3(1,1,1);
				// Rows are indented 26 units; the y set by changeY is kept.
				rowRect.localPosition = new Vector3(26,rowRect.localPosition.y,rowRect.localPosition.z);
				totalHeight+=marginTop+rowRect.sizeDelta.y;
				currentHeight+=marginTop+rowRect.sizeDelta.y;
			}

			totalHeight=totalHeight+marginTop;

			// Content is sized to the slides, rows and margins so the scroller can reach the last
			// row, then scrolled back to the top.
			this.scrollContent.sizeDelta = new Vector2(this.scrollContent.sizeDelta.x,totalHeight);

			this.scrollContent.anchoredPosition = new Vector2(this.scrollContent.anchoredPosition.x,0);
		}

		/// <summary>
		/// Returns the info of at most the two most recently created plugin directories, newest
		/// first.
		/// </summary>
		public JArray getTwoNewDownload()
		{
			JArray result = new JArray();

			//----------------------------- plugins
			List<DirectoryInfo> pluginDirs = new DirectoryInfo(ResPaths.EXTERNAL_PATH()+"/Plugins").GetDirectories().OrderByDescending(f => f.CreationTime).ToList();

			for(int i = 0 ; i < Math.Min(2,pluginDirs.Count) ; i++)
			{
				try{
					var plugin_i = pluginDirs[i];

					var pluginInfo_i_str = FilesManager.readText(plugin_i.FullName+"/Publish/info.publish");
					// Parsing starts at the first brace, so text before the JSON is ignored. A
					// missing file, a file without a brace or bad JSON throws, and that plugin is
					// only logged and skipped, so fewer than two entries can come back.
					JObject pluginInfo_i = JObject.Parse(pluginInfo_i_str.Substring(pluginInfo_i_str.IndexOf("{", StringComparison.Ordinal)));
					// getPluginItem reads the thumbnail from this path.
					pluginInfo_i["pluginPath"] = plugin_i.FullName;
					result.Add(pluginInfo_i);

				}
				catch(Exception ex)
				{
					Console.WriteLine(ex);
				}
			}

			return result;
		}

		public void clearHome()
		{
			// Indexing over childCount works because Unity's Destroy removes objects only at the
			// end of the frame.
			for(int i = 0 ; i < this.scrollContent.childCount ; i++)
			{
				GameObject.Destroy(this.scrollContent.GetChild(i).gameObject);
			}
		}

		public RectTransform getRow(JObject rowData , bool isDownloaded)
		{
			RectTransform row = GameObject.Instantiate(this.samplePluginRow);
			row.gameObject.SetActive(true);

			TextMeshPro title = row.Find("Title").GetComponent<TextMeshPro>();
			title.text = PersianManager.toPersian(rowData["title"].Value<string>()) ;

			RectTransform emptyContainer = row.Find("Empty").GetComponent<RectTransform>();

			JArray row_items = rowData["items"].Value<JArray>();

			if(row_items.Count>0)
			{
				emptyContainer.gameObject.SetActive(false);
			}
			else
			{
				emptyContainer.gameObject.SetActive(true);

				// An empty row shows its Empty placeholder and gets a fixed height of 250, so show
				// still reserves room for it.
				row.sizeDelta = new Vector2(row.sizeDelta.x,250);
			}

			for(int i = 0 ; i < row_items.Count; i++)
			{
				RectTransform item_i = this.getPluginItem(row_items[i].Value<JObject>(),isDownloaded);

				item_i.gameObject.SetActive(true);
				item_i.SetParent(row);
				// Items alternate between two columns, even indices at x 344 and odd ones at 0;
				// only x is set here.
				if(i%2==0)
				{
					ScreenManager.changeX(item_i,344);
				}
				else
				{
					ScreenManager.changeX(item_i,0);
				}
			}

			RectTransform more = row.Find("More").GetComponent<RectTransform>();
			// The More button receives the whole row JSON.
			MoreClick moreClick = more.gameObject.AddComponent<MoreClick>();
			moreClick.rowJObject = rowData;

			return row;
		}

		public RectTransform getSlideShow(JArray slideShowItemsData)
		{
			RectTransform slideShow = GameObject.Instantiate(this.sampleSlideShow);
			slideShow.gameObject.SetActive(true);

			RectTransform slideShowItemsContent = (RectTransform) slideShow.Find("Content");

			for(int i = 0 ; i < slideShowItemsData.Count ; i++)
			{
				RectTransform slideShowItem_i = this.getSlideShowItem(slideShowItemsData[i].Value<JObject>());
				slideShowItem_i.gameObject.SetActive(true);
				slideShowItem_i.SetParent(slideShowItemsContent);
				Vector3 pos = slideShowItem_i.localPosition;
				// Slide i is placed at i times Content's width, so slides sit at 0, W, 2W for a
				// Content width W.
				pos = new Vector3(i * this.scrollContent.sizeDelta.x, 0, pos.z);
				slideShowItem_i.localPosition = pos;
			}

			// The strip is the slide count times the slide show's width, the range the pager moves
			// across.
			slideShowItemsContent.sizeDelta = new Vector2(slideShowItemsData.Count * slideShow.sizeDelta.x, slideShowItemsContent.sizeDelta.y);

			PagerManager pagerManager = slideShowItemsContent.gameObject.AddComponent<PagerManager>();
			pagerManager.init(slideShow);
			this.indicHandler.updateScroll(slideShow , pagerManager);

			return slideShow;
		}

		public RectTransform getSlideShowItem(JObject slideShowItemData)
		{
			// The clone stays inactive until getSlideShow activates it. Its picture arrives later
			// over HTTP through ServerSpriteLoader's callbacks.
			RectTransform slideShowItem = GameObject.Instantiate(this.sampleSlideShowItem);

			SpriteRenderer pic = slideShowItem.Find("Pic").GetComponent<SpriteRenderer>();
			var serverSpriteLoader = new ServerSpriteLoader(slideShowItem,pic);
			ServerManager._instance.requestFileHttp(slideShowItemData["pic"].Value<string>(),null,serverSpriteLoader.onSlideShowLoadImageError,serverSpriteLoader.onSlideShowLoadImageResult);

			SlideShowItemClick slideShowItemClick = slideShowItem.gameObject.AddComponent<SlideShowItemClick>();
			slideShowItemClick.slideShowData = slideShowItemData;

			return slideShowItem;
		}

		public RectTransform getPluginItem(JObject pluginItemData , bool isDownloaded)
		{
			RectTransform pluginItem = GameObject.Instantiate(this.samplePluginItem);

			SpriteRenderer pic = pluginItem.Find("Pic").GetComponent<SpriteRenderer>();
			TextMeshPro title = pluginItem.Find("Title").GetComponent<TextMeshPro>();
			TextMeshPro priceCount = pluginItem.Find("PriceCount").GetComponent<TextMeshPro>();
			TextMeshPro priceType = pluginItem.Find("PriceType").GetComponent<TextMeshPro>();

			title.text = PersianManager.toPersian(pluginItemData["title"].Value<string>());

			int pluginItemData_priceInt = pluginItemData["price"].Value<int>();
			string priceText = null;
			// Price 0 shows the free label in a larger font and no currency label. Other prices
			// are grouped with the "#,#" format, which also keeps 0 from turning into an empty
			// string.
			if(pluginItemData_priceInt == 0)
			{
				priceText = PersianManager.toPersian("رایگان",false) ;
				priceCount.fontSize = 210;
			}
			else
			{
				priceText = PersianManager.toPersian(string.Format("{0:#,#}",pluginItemData_priceInt)) ;
			}
			priceCount.text = priceText;
			// A downloaded item shows a downloaded label instead of the price, but its currency
			// label still follows the price.
			if(isDownloaded) priceCount.text = PersianManager.toPersian("دانلود شـده",false) ;

			string priceType_str = null;
			int priceCountFontSize = 8;
			if(pluginItemData_priceInt==0)
			{
				priceType_str = string.Empty;
				priceCountFontSize = 0;
			}
			else
			{
				priceType_str = PersianManager.toPersian("تومان",false) ;
			}



			priceType.text = priceType_str;


			if(isDownloaded)
			{
				GameObject.Destroy(pluginItem.Find("PlaceHolder").gameObject);
				// The path comes from the pluginPath that getTwoNewDownload adds. The sprite's
				// pivot is its top-left corner.
				var texture = FilesManager.readImage(pluginItemData["pluginPath"].Value<string>()+"/Publish/Thumb.png");
				var sprite = Sprite.Create(texture,new Rect(new Vector2(0,0),new Vector2(texture.width,texture.height)),new Vector2(0,1));
				pic.sprite = sprite;
			}
			else
			{
				var serverSpriteLoader = new ServerSpriteLoader(pluginItem,pic);
				ServerManager._instance.requestFileHttp(pluginItemData["thumb"].Value<string>(),null,serverSpriteLoader.onSlideShowLoadImageError,serverSpriteLoader.onSlideShowLoadImageResult);
			}

			PluginItemClick pluginItemClick = pluginItem.gameObject.AddComponent<PluginItemClick>();
			pluginItemClick.pluginDownloadJObject = pluginItemData;
			pluginItemClick.isDownloaded = isDownloaded;

			// Only downloaded items get the long-click handler, which receives the same JSON.
			if(isDownloaded)
			{
				DownloadItemLongClick pluginItemLongClick = pluginItem.gameObject.AddComponent<DownloadItemLongClick>();
				pluginItemLongClick.pluginDownloadJObject = pluginItemData;
			}
			return pluginItem;
		}
	}

}
