/*
 * Runs the credits panel. Awake publishes the instance and localizes the credit line once; Show
 * and Hide register or release the UI manager's active slot and play animator triggers, and Back
 * returns to the settings screen.
 */
using UnityEngine.UI;
using UnityEngine;

public class CreditsUIController : MonoBehaviour, IUIController
{
   public static CreditsUIController Instance;
   public Animator animator;
   public RectTransform inputBlocker;
   [SerializeField] private Text developedByText;
   [SerializeField] private Text velveZoText;

   [HideInInspector]
   public string Name { get { return gameObject.name; } }

   private void Awake()
   {
      // Each Awake overwrites Instance, so the last credits panel to wake is the one published.
      Instance = this;
      Localize();
   }

   private void Localize()
   {
      // For either Chinese variant the two texts swap font sizes, and the whole line goes into
      // developedByText with velveZoText left empty.
      if(LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified ||
         LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
      {
         // Invert languages.
         int velveZoFontSize = velveZoText.fontSize;
         int developedByFontSize = developedByText.fontSize;

         velveZoText.fontSize = developedByFontSize;
         developedByText.fontSize = velveZoFontSize;

         // The pieces are joined as By, the name, Developed, with no spaces between them.
         developedByText.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.By) +
                                "VelveZo" +
                                LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.Developed);
         velveZoText.text = string.Empty;
      }
      else
      {
         // Other languages read Developed, a space, By, with the name in its own text.
         developedByText.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.Developed) + " " +
                                LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.By);
         velveZoText.text = "VelveZo";
      }
   }

   public void Show()
   {
      UIManager.Instance.ActiveUI = this;
      gameObject.SetActive(true);

      ResetTriggers();
      animator.SetTrigger("Show");
   }

   public void Hide(bool immediately = false)
   {
      // The slot is released before the active check, so an already hidden panel still frees it.
      if(UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == this.Name)
      {
         UIManager.Instance.ActiveUI = null;
      }

      if(!gameObject.activeSelf)
      {
         return;
      }

      if(immediately)
      {
         gameObject.SetActive(false);
      }
      else
      {
         ResetTriggers();
         animator.SetTrigger("Hide");
      }
   }

   public void OnBackClick()
   {
      if(UIManager.Instance.ActiveUI.Name == this.Name)
      {
         UIManager.Instance.ShowSettingsUI(false);
      }
   }

   public void EnableInput()
   {
      inputBlocker.gameObject.SetActive(false);
   }

   public void DisableInput()
   {
      inputBlocker.gameObject.SetActive(true);
   }

   public void Disable()
   {
      gameObject.SetActive(false);
   }

   private void ResetTriggers()
	{
		// Triggers are reset only on an active object; Show activates the object before calling
		// this.
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		
		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Show");
		animator.ResetTrigger("Hide");
	}
}
