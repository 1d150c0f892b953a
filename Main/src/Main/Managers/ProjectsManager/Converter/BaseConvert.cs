/*
 * Copies the name and enabled flag from an item's JSON base block onto its GameObject, so disabled
 * items start inactive.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Main.Managers.ProjectsManager.Converter
{
    public class BaseConvert
    {
        public static void convertFrom(GameObject childGameObject, JObject apchBaseJson)
        {
            childGameObject.name = apchBaseJson["name"].Value<String>();
            childGameObject.SetActive(apchBaseJson["enable"].Value<Boolean>());
        }
    }
}
