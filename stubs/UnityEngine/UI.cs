// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI as the project's
// scripts use them. A Graphic's mesh is rebuilt through OnPopulateMesh in the canvas rebuild of the
// frame it was made dirty in; the host's event system reads Raycast, EventTrigger and IDropHandler.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        [SerializeField] List<Delegate> persistentCalls = new List<Delegate>();
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        // A listener set in the inspector: Instantiate keeps it, pointed at the copy.
        public void AddPersistentListener(UnityAction<T0> call) => persistentCalls.Add(call);
        public void AddPersistentListener(UnityAction call) => persistentCalls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in persistentCalls.ToList())
                call.DynamicInvoke(call.Method.GetParameters().Length == 0 ? new object[0] : new object[] { arg0 });
            foreach (UnityAction<T0> call in calls.ToList()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, scrollDelta;
        public GameObject pointerDrag;
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    /// <summary>
    /// Unity's EventTriggerType has no LongPress and has more members, such as PointerDown, Drop
    /// and Select, so these values do not follow Unity's numbering.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerClick, Drag, Scroll, BeginDrag, EndDrag, LongPress }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToList())
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public static UIVertex simpleVert => new UIVertex { color = new Color(1, 1, 1) };
    }

    public class VertexHelper
    {
        internal readonly List<UIVertex> vertices = new List<UIVertex>();
        internal readonly List<int> triangles = new List<int>();
        public void Clear() { vertices.Clear(); triangles.Clear(); }
        public void AddVert(UIVertex v) => vertices.Add(v);
        public void AddTriangle(int a, int b, int c) => triangles.AddRange(new[] { a, b, c });
    }

    public class Graphic : MonoBehaviour
    {
        /// <summary>
        /// This is a plain field here, so assigning it does not mark the mesh dirty. Unity's color
        /// property calls SetVerticesDirty when the colour changes.
        /// </summary>
        public Color color = new Color(1, 1, 1);
        internal bool dirty = true;
        // The mesh of the last canvas rebuild, in local coordinates: what the renderer would draw.
        public List<UIVertex> vertices { get; private set; } = new List<UIVertex>();
        public List<int> triangles { get; private set; } = new List<int>();
        public RectTransform rectTransform => (RectTransform)transform;

        public void SetAllDirty() => dirty = true;

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        internal void Rebuild()
        {
            var vh = new VertexHelper();
            // Unity then hands the mesh to the object's IMeshModifier components, such as Shadow
            // or Outline; this stub skips that step.
            OnPopulateMesh(vh);
            vertices = vh.vertices;
            triangles = vh.triangles;
            dirty = false;
        }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            return sp.x >= corners[0].x && sp.x <= corners[2].x && sp.y >= corners[0].y && sp.y <= corners[2].y;
        }
    }

    public class Image : Graphic { }

    public class Toggle : MonoBehaviour
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    // Draws a line through Points (local coordinates): its mesh is one vertex a point, and it is
    // hit within 5 pixels of its segments.
    public class UILineRenderer : Graphic
    {
        public Vector2[] Points = new Vector2[0];

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            foreach (Vector2 point in Points) vh.AddVert(new UIVertex { position = point, color = color });
        }

        public override bool Raycast(Vector2 sp, Camera eventCamera)
        {
            Vector3 origin = transform.position, scale = transform.lossyScale;
            Vector2[] world = Points.Select(p => (Vector2)(origin + Vector3.Scale(p, scale))).ToArray();
            for (int i = 1; i < world.Length; i++)
            {
                Vector2 a = world[i - 1], ab = world[i] - a, ap = sp - a;
                float length = ab.x * ab.x + ab.y * ab.y;
                float t = length == 0 ? 0 : Math.Max(0, Math.Min(1, (ap.x * ab.x + ap.y * ab.y) / length));
                float dx = ap.x - ab.x * t, dy = ap.y - ab.y * t;
                if (dx * dx + dy * dy <= 25) return true;
            }
            return false;
        }
    }
}
