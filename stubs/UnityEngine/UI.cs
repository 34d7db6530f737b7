// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): Graphic with its colour, Image
// with its sprite, Selectable and Button, whose onClick invokes its listeners when clicked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Internal rather than private, so Instantiate's copy of a derived event (ButtonClickedEvent) sees them.
        internal List<UnityAction> m_persistentCalls = new();
        internal List<UnityAction> m_calls = new();

        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.Remove(call);

        /// <summary>Removes the listeners added from code; the ones wired in the scene stay, as in Unity.</summary>
        public void RemoveAllListeners() => m_calls.Clear();

        /// <summary>Stand-in only: a listener wired in the scene (a persistent call), which RemoveAllListeners keeps.</summary>
        public void AddPersistentListener(UnityAction call) => m_persistentCalls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_persistentCalls.ToArray()) call();
            foreach (UnityAction call in m_calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite? sprite { get; set; }
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
