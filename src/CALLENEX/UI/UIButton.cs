/*
 * Extends the UI button with optional text and localization setters, and colors it as a selected
 * or unselected toggle.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIButton : Button
    {
        public TextMeshProUGUI Text;
        public Localize Localize;

        /// <summary>
        /// Text and Localize may be left unassigned, in which case these setters do nothing.
        /// </summary>
        public void SetText(string text)
        {
            if (Text != null)
            {
                Text.text = text;
            }
        }

        public void SetTerm(string term)
        {
            if (Localize == null)
            {
                return;
            }
            
            Localize.Term = term;
        }

        /// <summary>
        /// Selected gives a light background with dark text; unselected gives a dark background
        /// with light text.
        /// </summary>
        public void SetToggleStatus(bool isSelect)
        {
            targetGraphic.color = isSelect ? ColorHelper.LightUIColor : ColorHelper.DarkSecondUIColor;
            if (Text != null)
            {
                Text.color = isSelect ? ColorHelper.DarkMainUIColor : ColorHelper.LightUIColor;
            }
        }
    }
}
