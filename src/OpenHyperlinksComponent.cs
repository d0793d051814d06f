/*
 * On a click, finds the TextMeshPro link under the mouse position and opens its link ID as a URL;
 * clicks outside any link do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenHyperlinksComponent : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TextMeshProUGUI _tmp;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(_tmp, InputManager.MouseScreenPosition, null);
        if (linkIndex == -1) return;

        var linkInfo = _tmp.textInfo.linkInfo[linkIndex];

        Application.OpenURL(linkInfo.GetLinkID());
    }
}
