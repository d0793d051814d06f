using I2.Loc;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIStorageInspectorWidgetCategoryElement : MonoBehaviour
    {
        [SerializeField] Localize _locCategory;

        [SerializeField]
        public Transform StuffsContainer;
        
        public void SetName(CategoryType category)
        {
            // The colon is appended outside the term so each translation needs no separate
            // suffixed form.
            _locCategory.TermSuffix = ":"; //Since there is no universal locTerm for all languages for this purpose
            // The term key is built from the lower-cased enum name, so renaming a category
            // requires a matching localisation key.
            _locCategory.Term = $"Terms/term.category.{category.ToString().ToLower()}";
        }
    }
}
