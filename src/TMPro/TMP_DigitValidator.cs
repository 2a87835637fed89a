/*
 * TextMesh Pro input validator that accepts only digits 0 to 9, appends each one to the text and
 * moves the caret on by one.
 */
using UnityEngine;
using TMPro;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            // Any other character is rejected with zero, leaving text unchanged.
            return (char)0;
        }
    }
}
