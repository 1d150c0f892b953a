/*
 * Tests the PropertyChanged events of Newtonsoft.Json's JObject on a nested tree. Start builds
 * {"info":{"name":{"type":"asd"}}} and then subscribes one handler to the info object and another
 * to the name object. Subscribing after the tree is filled means building it logs nothing.
 * OnDisable overwrites type, and each handler logs its sender JObject and event arguments between
 * separator lines.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;
using System.ComponentModel;

namespace App.Srcs 
{ 
public class JsonPropertyChangeTest : MonoBehaviour
    {
        private JObject jObject;
        // Start is called before the first frame update
        void Start()
        {
            jObject = new JObject();

            jObject["info"] = new JObject(); 
            jObject["info"]["name"] = new JObject();
            jObject["info"]["name"]["type"] = "asd";

            // Value<JObject>() returns the token typed as JObject, which exposes the
            // PropertyChanged event.
            jObject["info"].Value<JObject>().PropertyChanged += infoChanged;
            jObject["info"]["name"].Value<JObject>().PropertyChanged += nameChanged;



        }


        private void OnDisable()
        {
            // The name object is the one whose property changes, so it raises PropertyChanged with
            // PropertyName "type".
            jObject["info"]["name"]["type"] = "Put";
        }

        private void infoChanged(object sender, PropertyChangedEventArgs e)
        {
            JObject obj = (JObject)sender;
            Debug.Log("///////////////");
            Debug.Log("info sender ; " + obj);
            Debug.Log("*****************");
            // PropertyChangedEventArgs does not override ToString, so this logs its type name. The
            // changed member is in e.PropertyName.
            Debug.Log(" e : " + e);
            Debug.Log("///////////////");
        }

        private void nameChanged(object sender, PropertyChangedEventArgs e)
        {
            JObject obj = (JObject)sender;
            Debug.Log("///////////////");
            Debug.Log("name sender ; " + obj);
            Debug.Log("*****************");
            Debug.Log(" e : " + e);
            Debug.Log("///////////////");
        }
    }
}
