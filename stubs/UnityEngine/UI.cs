// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events): the widgets hold their values; a button's listeners run when the host
// presses it (onClick.Invoke). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public struct UIVertex {
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour {
		public bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour {
		/// <summary>
		/// Drag threshold starts at 5 pixels here, whereas Unity's EventSystem defaults to 10.
		/// </summary>
		public int pixelDragThreshold = 5;
	}

	public class PointerEventData { }
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public struct SpriteState {
		public Sprite highlightedSprite;
	}

	public class Button : UIBehaviour {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Here interactable is only a stored flag, and nothing in this stub stops onClick
		/// listeners when it is false; Unity's Button ignores a click while not interactable.
		/// </summary>
		public bool interactable = true;
		public SpriteState spriteState;
	}

	public class ScrollRect : UIBehaviour {
		public float verticalNormalizedPosition = 1;
	}

	public abstract class BaseVertexEffect : UIBehaviour {
		public abstract void ModifyVertices(List<UIVertex> verts);
	}
}
