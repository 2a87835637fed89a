/*
 * TextMesh Pro input validator that formats a phone number as digits are typed. Non-digits are
 * rejected. Each digit is placed according to the current text length, with a bracket, space and
 * dash inserted at fixed lengths.
 */
using UnityEngine;
using TMPro;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function for US phone number format
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            if (ch < '0' || ch > '9') return (char)0;

            int length = text.Length;

            // The loop visits every index up to the current length, but only the case equal to the
            // length changes the text, and pos keeps the value set by that last case. For example,
            // "(12" has length 3, so case 3 appends the digit and ") ", giving "(123) " with pos
            // 6.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        // The first digit starts the text with an opening bracket.
                        if (i == length) text = "(" + ch;

                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text = text + ch;

                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text = text + ch;

                        pos = 3;
                        break;
                    case 3:
                        if (i == length) text = text + ch + ") ";

                        pos = 6;
                        break;
                    case 4:
                        // Cases 4, 5 and 9 handle text that stops just before a separator, such as
                        // "(123", by adding the separator before the digit.
                        if (i == length) text = text + ") " + ch;

                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text = text + " " + ch;

                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text = text + ch;

                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text = text + ch;

                        pos = 8;
                        break;
                    case 8:
                        // The sixth digit also adds the dash: "(123) 45" becomes "(123) 456-".
                        if (i == length) text = text + ch + "-";

                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text = text + "-" + ch;

                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text = text + ch;

                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text = text + ch;

                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text = text + ch;

                        pos = 13;
                        break;
                    case 13:
                        if (i == length) text = text + ch;

                        pos = 14;
                        break;
                }
            }

            // At length 14 or more no case matches, so the text is left unchanged and pos stays at
            // 14.
            return ch;
        }
    }
}
