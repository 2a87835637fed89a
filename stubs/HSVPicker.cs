// Stand-in for the HSV colour picker widget: picking a colour fires onValueChanged.
using UnityEngine;
using UnityEngine.Events;

namespace HSVPicker
{
    public class ColorPicker : MonoBehaviour
    {
        [SerializeField] Color color = new Color(1, 1, 1);
        public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

        public Color CurrentColor
        {
            get => color;
            set { color = value; onValueChanged.Invoke(value); }
        }
    }
}
