/*
 * Keeps a tree of ExpandoObjects under appcheData and a table of change callbacks keyed by
 * slash-separated paths. listen registers a callback and builds any missing nodes along its path.
 * It wires each new node's PropertyChanged event to onPropertyChange, passing that node's path.
 * onPropertyChange then calls every callback whose path is a prefix or an extension of the changed
 * property's path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace Main.Managers.AppcheManager
{
    public class DataManager
    {
        public static dynamic appcheData = new ExpandoObject();
        /// <summary>
        /// Keyed by the path exactly as passed to listen; listenerTypes holds the matching type
        /// argument at the same list index.
        /// </summary>
        public static Dictionary<string, List<Action<object, PropertyChangedEventArgs>>> listeners = new Dictionary<string, List<Action<object, PropertyChangedEventArgs>>>();
        public static Dictionary<string, List<string>> listenerTypes = new Dictionary<string, List<string>>();

        public static void listen(string dataPath, Action<object, PropertyChangedEventArgs> change, string type = null)
        {
            if (!listeners.ContainsKey(dataPath))
            {
                listeners[dataPath] = new List<Action<object, PropertyChangedEventArgs>>();
                listenerTypes[dataPath] = new List<string>();
            }
            listeners[dataPath].Add(change);
            listenerTypes[dataPath].Add(type);
            string[] paths = dataPath.Split('/');
            dynamic field = appcheData;
            string path = string.Empty;
            for (int i = 0; i < paths.Length; i++)
            {
                // The path gets a leading slash, so "a/b" yields "/a" then "/a/b"; onPropertyChange
                // compares it with the listener keys without that slash.
                path += '/' + paths[i];
                IDictionary<string, object> parent = field as IDictionary<string, object>;
                // Existing nodes are reused, so only nodes created here get a handler. The root
                // appcheData has no handler, so properties set on it directly raise no callback.
                if (parent.ContainsKey(paths[i]))
                {
                    field = parent[paths[i]];
                }
                else
                {
                    field = new ExpandoObject();
                    parent.Add(paths[i], field);
                    // Copied for each node because the lambda would otherwise capture the loop's
                    // path variable and see its later, longer value.
                    var copyPath = path;
                    ((INotifyPropertyChanged)field).PropertyChanged += (sender, ea) =>
                    {
                        // Properties whose names start with an underscore never notify; a throwing
                        // callback is caught and printed, so it does not escape the setter.
                        if (ea.PropertyName.StartsWith("_") == false)
                        {
                            try
                            {
                                onPropertyChange(sender, ea, copyPath);
                            }
                            catch (Exception exception)
                            {
                                Console.WriteLine(exception);
                            }
                        }
                    };
                }
            }
        }

        public static void onPropertyChange(object sender, PropertyChangedEventArgs e, string dataPath)
        {
            // A change of "name" on the node at "/user" becomes "user/name".
            dataPath = (dataPath + '/' + e.PropertyName).TrimStart('/');

            foreach (var key in listeners.Keys)
            {
                List<Action<object, PropertyChangedEventArgs>> value = listeners[key];

                foreach (var listener in value)
                {
                    var propertyName = key.TrimStart('/');
                    // These are plain string prefixes, not whole segments: for "user/name", the
                    // keys "user", "user/name" and "user/name/first" match, and so does "user/na".
                    if (propertyName.StartsWith(dataPath))
                    {
                        listener(sender, e);
                    }
                    else if (dataPath.StartsWith(propertyName))
                    {
                        listener(sender, e);
                    }
                }
            }
        }
    }
}
