// Stand-in for TextMesh Pro's input field: keeps its text and line type; onValueChanged holds the
// listeners, which whoever types into the field (the player) calls through Invoke.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public enum LineType { SingleLine, MultiLineNewline }

        public class OnChangeEvent
        {
            internal TMP_InputField owner;
            private readonly List<Action<string>> listeners = new List<Action<string>>();
            public void AddListener(Action<string> listener) { listeners.Add(listener); }
            public void Invoke(string value) { foreach (var l in listeners.ToArray()) l(value); }
        }

        public string text = string.Empty;
        public LineType lineType;
        private OnChangeEvent changed;

        // The listeners belong to this field: a copy made by Instantiate starts with none, as in Unity.
        public OnChangeEvent onValueChanged =>
            changed != null && changed.owner == this ? changed : changed = new OnChangeEvent { owner = this };
    }
}
