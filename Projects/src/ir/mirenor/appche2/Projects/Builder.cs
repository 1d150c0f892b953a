/*
 * Lists the project folders found on external storage and lets the user open or delete each one.
 * Builder.Init caches its rect transforms, publishes itself through a static field, builds a
 * ShowProjects over the "Scroll" child, sizes the page to its parent, then reads every project
 * folder's info.project JSON, newest folder first. ShowProjects clones a detached template row per
 * project and attaches EditClick and DeleteClick handlers. A confirmed delete removes the folder
 * and calls back into Builder.projectsBuilder to rebuild the whole list from disk, so Init must
 * have run before any row is clicked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;

namespace ir.mirenor.appche2.Projects {
    [ExecuteInEditMode]
    public class Builder : MonoBehaviour {
        private RectTransform projectsParentRectTransform;
        private RectTransform projectsRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform scrollRectTransform;
        public ShowProjects showProjects;
        
        /// <summary>
        /// Set by Init; DeleteClick and ShowProjects.deleteIndex reach the builder only through
        /// this field.
        /// </summary>
        public static Builder projectsBuilder;

        /// <summary>
        /// Order matters: showProjects must exist before buildUi, which scales its content and
        /// fills it through refreshProjects.
        /// </summary>
        public void Init() {
            projectsBuilder = this;
            projectsParentRectTransform = (RectTransform)transform.parent;
            projectsRectTransform = GetComponent<RectTransform>();
           
            bgRectTransform = transform.Find("Bg").GetComponent<RectTransform>();
            scrollRectTransform = transform.Find("Scroll").GetComponent<RectTransform>();
            scrollRectTransform.anchoredPosition=new Vector2(0,0);
            showProjects=new ShowProjects(scrollRectTransform);

            buildUi();
            assignScripts();
        }
        public void buildUi() {
            
           
             showProjects.scrollRoot.localScale=new Vector3(ScreenManager.pageScale,ScreenManager.pageScale,1);
            ScreenManager.changeAnchors(showProjects.emptyProjectPlace,ScreenManager.ReadyPoints.TopLeft,ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(showProjects.emptyProjectPlace,ScreenManager.ReadyPoints.TopLeft);
            showProjects.emptyProjectPlace.localScale=new Vector3(ScreenManager.pageScale,ScreenManager.pageScale,1);
            // The page takes its parent's size, and the background sprite and scroll view then
            // copy that same size.
            projectsRectTransform.sizeDelta = projectsParentRectTransform.sizeDelta;
            bgRectTransform.GetComponent<SpriteRenderer>().size = projectsRectTransform.sizeDelta;
            scrollRectTransform.sizeDelta = projectsRectTransform.sizeDelta;
            refreshProjects();
        }

        public void refreshProjects() {
            var path = ResPaths.EXTERNAL_PATH() + "/Projects";
            var d = new DirectoryInfo(path);
            // Sorting by CreationTime descending puts the most recently created project folder at
            // the top of the list.
            var directories = d.GetDirectories().OrderByDescending(f => f.CreationTime).ToList();
            var jArray = new JArray();
            for (int i = 0; i < directories.Count; i++) {
                // Each project folder must hold an info.project file with JSON text; its "name"
                // becomes the row title and the folder's full path is kept for editing and
                // deleting.
                String text=FilesManager.readText(directories[i].FullName + "/info.project");
                var jObject= JObject.Parse(text);
                var item = new JObject();
                item["title"] = jObject["name"];
                item["path"] = directories[i].FullName;
                jArray.Add(item);
            }
            showProjects.show(jArray);


        }
       

        public void assignScripts() {
            
        }

        /// <summary>
        /// The template row was detached from the hierarchy in ShowProjects, so it is not destroyed
        /// along with this object and is destroyed here; any exception is logged and rethrown.
        /// </summary>
        private void OnDestroy() {
            try {
                Destroy(showProjects.sampleProjectRow.gameObject);
            } catch (Exception e) {
                Console.WriteLine(e);
                throw;
            }
       
        }
    }


    public class DeleteClick : TouchBehaviour {
        /// <summary>
        /// Position of the row in the array passed to the last show call; it stays valid because
        /// every delete rebuilds the list and reassigns indices.
        /// </summary>
        public int index;
        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint) {

            // Opens a confirmation page with the question text; onDeleteResult receives the page's
            // answer.
            PagesManager.showRootPage("ir.mirenor.appche2.Delete", "آیا از حذف این پروژه اطمینان دارید ؟", onDeleteResult);
        }

        public void onDeleteResult(object result) {
            // The result must be a boxed bool; any other value makes the cast throw.
            bool isDelete = (bool)result;
            if (isDelete) {
                Builder.projectsBuilder.showProjects.deleteIndex(index);

            }
        }
    }
    public class EditClick : TouchBehaviour {
        public string projectPath;
        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint) {

            // Opens the loading page with the project folder path as its argument and no result
            // callback.
            PagesManager.showRootPage("ir.mirenor.appche2.Loading",projectPath, null);
        }

    }

    public class ShowProjects {
        public RectTransform scrollRoot;
        VerticallScroller verticallScroller;
        public RectTransform sampleProjectRow;
        public RectTransform emptyProjectPlace;
        /// <summary>
        /// Rows in the same order as the array, laid out top to bottom by sortList.
        /// </summary>
        List<RectTransform> projectItems= new List<RectTransform>();
         JArray projectsJArray;
        public ShowProjects(RectTransform scrollView) {
            emptyProjectPlace = scrollView.Find("Empty").GetComponent<RectTransform>();
            scrollRoot = scrollView.Find("Content").GetComponent<RectTransform>();
            verticallScroller=scrollRoot.gameObject.AddComponent<VerticallScroller>();
            verticallScroller.init(scrollView);
            sampleProjectRow=scrollRoot.Find("Item").GetComponent<RectTransform>();
            // Detaching the template keeps it out of the content children, so the clearing loop in
            // show does not destroy it and sortList never lays it out.
            sampleProjectRow.SetParent(null);
            sampleProjectRow.gameObject.SetActive(false);
        }
        
        public void show(JArray projectsJArray) {
            // Cleared before the empty check so an empty result leaves no stale rows for sortList.
            projectItems.Clear();

            this.projectsJArray = projectsJArray;
            if (projectsJArray.Count == 0) {
                emptyProjectPlace.gameObject.SetActive(true);
                scrollRoot.gameObject.SetActive(false);
                return;
            }

            emptyProjectPlace.gameObject.SetActive(false);
            scrollRoot.gameObject.SetActive(true);
            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop and every old row is reached.
            for (int i = 0; i < scrollRoot.childCount; i++) {
                GameObject.Destroy(scrollRoot.GetChild(i).gameObject);
            }
            
            for (int i = 0; i < projectsJArray.Count; i++) {
                var item = GameObject.Instantiate(sampleProjectRow);
                item.gameObject.SetActive(true);
                item.SetParent(scrollRoot);                                                                                 
                item.localScale = new Vector3(1,1,1);
                projectItems.Add(item);
                JObject jObject = projectsJArray[i].Value<JObject>();
                TextMeshPro title= item.Find("Texts/Title").GetComponent<TextMeshPro>();
                title.text= PersianManager.toPersian(jObject["title"].Value<string>(), true);
                RectTransform editRectTransform=item.Find("Texts/Edit").GetComponent<RectTransform>();
                var editClick=editRectTransform.gameObject.AddComponent<EditClick>();
                editClick.projectPath= jObject["path"].Value<string>();
                RectTransform deleteRectTransform=item.Find("Texts/Delete").GetComponent<RectTransform>();
                var deleteClick=deleteRectTransform.gameObject.AddComponent<DeleteClick>();
                deleteClick.index= i;
                
            }
            sortList();
        }

        public void sortList() {
            float height = 0;
            float gap = 24;
            for (int i = 0; i < projectItems.Count; i++) {
                RectTransform projectItem = projectItems[i];
                // Row i sits at -((i+1)*gap + i*rowHeight); with gap 24 and height 100, rows land
                // at y -24, -148 and -272.
                ScreenManager.changeY(projectItem,-((i+1)*gap+i*sampleProjectRow.sizeDelta.y));
                // x is half of the content width minus the row width: content 1000 and row 800
                // give x 100.
                projectItem.anchoredPosition=new Vector2(scrollRoot.sizeDelta.x/2-sampleProjectRow.sizeDelta.x/2,projectItem.anchoredPosition.y);
                height += gap + sampleProjectRow.sizeDelta.y;
            }

            // Total height is rows*(gap+rowHeight)+gap, so three 100-high rows give 396, leaving a
            // gap below the last row.
            height += gap;
            scrollRoot.sizeDelta=new Vector2(scrollRoot.sizeDelta.x, height);
            // Resets the content to y 0 after each rebuild.
            scrollRoot.anchoredPosition = new Vector2(scrollRoot.anchoredPosition.x,0);


        }

        public void deleteIndex(int index) {
             // Removes the project folder and everything in it; refreshProjects then reads the
             // folders again from disk.
             Directory.Delete(projectsJArray[index]["path"].Value<string>(), true);
            Builder.projectsBuilder.refreshProjects();
            
        }
    }
}
