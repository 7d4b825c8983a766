// Stand-in for Unity's UI button and the SceneManagement namespace the scripts import.
// Unity is not on this machine; the start program taps a button by calling onClick.Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        public class ButtonClickedEvent
        {
            readonly List<Action> calls = new List<Action>();

            public void AddListener(Action call) => calls.Add(call);
            public void RemoveAllListeners() => calls.Clear();
            public void Invoke()
            {
                foreach (var call in calls.ToArray()) call();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only here so the namespace the scripts import exists; they call nothing in it.</summary>
    public static class SceneManager { }
}
