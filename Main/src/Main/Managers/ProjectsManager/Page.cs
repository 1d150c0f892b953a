/*
 * Mutable holder for one built page, made of plain get/set properties over private fields, with no
 * logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Main.Managers.ProjectsManager
{
    public class Page
    {
        private string id;
        private string package;
        private string title;
        private Vector2 size;
        private PageOrientation orientation;
        private GameObject view;
        private Language lang;
        /// <summary>
        /// Starts empty for each page, so it is non-null unless the setter is given null.
        /// </summary>
        private Dictionary<GameObject, JObject> objectToJsonMap = new Dictionary<GameObject, JObject>();

        /// <summary>
        /// Enum members start at zero, so a new Page is PORTRAIT and EN until they are set.
        /// </summary>
        public enum PageOrientation
        {
            PORTRAIT,
            LANDSCAPE
        }

        public enum Language
        {
            EN,
            FA
        }

        public string Id
        {
            set { id = value; }
            get { return id; }
        }

        /// <summary>
        /// PagesManager.startPage derives the builder type name "&lt;Package&gt;.Builder" and the
        /// DLL name "&lt;Package&gt;.dll" from this value.
        /// </summary>
        public string Package
        {
            set { package = value; }
            get { return package; }
        }

        public Language Lang
        {
            set { lang = value; }
            get { return lang; }
        }

        public string Title
        {
            set { title = value; }
            get { return title; }
        }

        public Vector2 Size
        {
            set { size = value; }
            get { return size; }
        }

        /// <summary>
        /// PagesManager positions this object and adds the builder component to it.
        /// </summary>
        public GameObject View
        {
            set { view = value; }
            get { return view; }
        }

        public PageOrientation Orientation
        {
            set { orientation = value; }
            get { return orientation; }
        }

        public Dictionary<GameObject, JObject> ObjectToJsonMap
        {
            set { objectToJsonMap = value; }
            get { return objectToJsonMap; }
        }
    }
}
