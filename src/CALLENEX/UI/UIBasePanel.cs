/*
 * Shows or hides a panel by switching its GameObject active; subclasses extend both methods.
 */
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBasePanel : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }
        
        public virtual void Hide()
        {
            gameObject.SetActive(false);
            
        }
    }
}
