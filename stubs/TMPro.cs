// Stand-in for TextMesh Pro's UI text, input field and dropdown, as the project's scripts use them.
// Setting text or value fires onValueChanged only when it changes; typed characters go through
// inputValidator when one is set.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public TMP_InputValidator inputValidator;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set { if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }

        // One character typed at the end of the text.
        public void Append(char input)
        {
            if (inputValidator == null) { text += input; return; }
            string validated = m_Text;
            int pos = validated.Length;
            if (inputValidator.Validate(ref validated, ref pos, input) != 0) text = validated;
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        [SerializeField] int m_Value;
        public List<string> options = new List<string>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => m_Value;
            set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }

        public void SetValueWithoutNotify(int input) => m_Value = input;
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> options) => this.options.AddRange(options);
    }
}
