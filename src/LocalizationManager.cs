/*
 * Applies localized text or sprites to registered UI elements in the frame after they register.
 * Elements add themselves to a growing buffer from Start, and Update drains it, looking each id up
 * in LocalizationDictionary. Text elements get the string, and Image elements get the sprite
 * loaded from the Resources path it names. Special-case elements follow language-dependent rules:
 * the hold-and-release hint toggles its first two children, and the title logo picks between two
 * sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour
{
	// LocalizationManager is a singleton
    private static LocalizationManager _instance;

    public static LocalizationManager Instance
    {
        get
        {
            // Lazily finds an object named LocalizationManager, so a renamed object leaves
            // Instance null.
            if (_instance == null)
            {
                GameObject go = GameObject.Find(typeof(LocalizationManager).Name);
                if (go != null)
                    _instance = go.GetComponent<LocalizationManager>();
            }

            return _instance;
        }
        private set
        {
			_instance = value;
        }
    }

    /// <summary>
    /// Queue of elements waiting to be localized; only the first numElementsInBuffer slots are in
    /// use.
    /// </summary>
    private LocalizableUIElement[] localizableElementBuffer;
    private int numElementsInBuffer;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
		
		// Starts with room for 100 registrations in one frame and doubles when more come.
		localizableElementBuffer = new LocalizableUIElement[100];
    }

    /// <summary>
    /// Called from LocalizableUIElement.Start, which follows this Awake, so the buffer exists.
    /// Example: the 101st registration in a frame finds all 100 slots used and resizes to 200,
    /// keeping the queued 100.
    /// </summary>
    public void NotifyOfLocalizableUIElement(LocalizableUIElement localizableUIElement)
    {
        if (numElementsInBuffer == localizableElementBuffer.Length)
            System.Array.Resize(ref localizableElementBuffer, numElementsInBuffer * 2);
        localizableElementBuffer[numElementsInBuffer] = localizableUIElement;
        numElementsInBuffer++;
    }

    private void Update()
    {
        // Deferring to Update lets every Start of the frame, including LocalizationDictionary's
        // fill, run before any lookup.
        if (numElementsInBuffer > 0)
        {
            for(int i = 0; i < numElementsInBuffer; i++)
            {
                LocalizeElement(localizableElementBuffer[i]);
                // Clears the slot so the buffer does not keep references to elements after they
                // are applied.
                localizableElementBuffer[i] = null;
            }

            numElementsInBuffer = 0;
        }
    }

    public void LocalizeElement(LocalizableUIElement localizableUIElement)
    {
        // Unity's overloaded == also treats a destroyed element as null. An id with no string, or
        // an empty one, leaves the element as authored and is not retried.
        if(localizableUIElement == null || string.IsNullOrEmpty(LocalizationDictionary.Instance.GetLocalizedElement(localizableUIElement.LocalizableElementId)))
        {
            return;
        }

        Text currentRefText = null;
        string currentText = null;
        Image currentRefImage = null;
        Sprite currentSprite = null;

        if(localizableUIElement.LocalizableElementType == LocalizableElementType.Text)
        {
            currentRefText = localizableUIElement.GetComponent<Text>();
            currentText = LocalizationDictionary.Instance.GetLocalizedElement(localizableUIElement.LocalizableElementId);
        }
        else if(localizableUIElement.LocalizableElementType == LocalizableElementType.Image)
        {
            currentRefImage = localizableUIElement.GetComponent<Image>();
            // The stored value is a Resources path. Resources.Load returns null when nothing is
            // there, and the assignment below is then skipped.
            currentSprite = Resources.Load<Sprite>(LocalizationDictionary.Instance.GetLocalizedElement(localizableUIElement.LocalizableElementId));
        }

        if(!localizableUIElement.IsSpecialCase)
        {
            if(localizableUIElement.LocalizableElementType == LocalizableElementType.Text)
            {
                if(currentRefText != null && currentText != null)
                {
                    currentRefText.text = currentText;
                }
            }
            else if(localizableUIElement.LocalizableElementType == LocalizableElementType.Image)
            {
                if(currentRefImage != null && currentSprite != null)
                {
                    currentRefImage.sprite = currentSprite;
                }
            }
        }
        else    //it is a special case, we need to do some extra stuff
        {
            // Requires at least two child transforms. For Chinese, the second child's Text gets
            // the string and both children are shown; for any other language, both are hidden.
            if(localizableUIElement.LocalizableElementId == LocalizableElementId.HoldAndRelease)
            {
                if(LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified || LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
                {
                    Text chineseTitleText = localizableUIElement.transform.GetChild(1).GetComponent<Text>();

                    if(chineseTitleText != null)
                    {
                        chineseTitleText.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.HoldAndRelease);
                    }

                    localizableUIElement.transform.GetChild(0).gameObject.SetActive(true);
                    localizableUIElement.transform.GetChild(1).gameObject.SetActive(true);
                }
                else
                {
                    localizableUIElement.transform.GetChild(0).gameObject.SetActive(false);
                    localizableUIElement.transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            else if(localizableUIElement.LocalizableElementId == LocalizableElementId.TitleScreenLogo || localizableUIElement.LocalizableElementId == LocalizableElementId.TitleScreenLogoChineseNewYear)
            {
                // Relies on the element being of Image type, since currentRefImage is only set for
                // that type. Chinese players see the promo logo while
                // MonetizationManager.isChineseNewYearPromo is set. Everyone else gets the
                // standard TitleScreenLogo sprite, even on an element whose own id is the promo
                // one.
                if(LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified || LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
                {
                    if(MonetizationManager.isChineseNewYearPromo)
                    {
                        currentRefImage.sprite = Resources.Load<Sprite>(LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.TitleScreenLogoChineseNewYear));
                    }
                    else
                    {
                        currentRefImage.sprite = Resources.Load<Sprite>(LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.TitleScreenLogo));
                    }
                }
                else
                {
                    currentRefImage.sprite = Resources.Load<Sprite>(LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.TitleScreenLogo));
                }
            }
        }
    }
}
