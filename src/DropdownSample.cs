/*
 * When the button is clicked, shows both TMP dropdown values in a label, or an error if the
 * placeholder dropdown's value is -1, meaning nothing has been selected.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1
            ? string.Format("Selected values:\n{0} - {1}", dropdownWithoutPlaceholder.value.ToString(), dropdownWithPlaceholder.value.ToString())
            : "Error: Please make a selection";
    }
}
