/*
 * Tags a UI object with an inspector-set localization id, a Text or Image type and a special-case
 * flag, and queues itself with LocalizationManager on Start.
 */
using UnityEngine;

public class LocalizableUIElement : MonoBehaviour
{
    [SerializeField] private LocalizableElementId localizableElementId;
    [SerializeField] private LocalizableElementType localizableElementType;
    [SerializeField] private bool isSpecialCase;

    public LocalizableElementId LocalizableElementId
    {
        get
        {
            return localizableElementId;
        }
    }

    public LocalizableElementType LocalizableElementType
    {
        get
        {
            return localizableElementType;
        }
    }
	
	public bool IsSpecialCase
	{
		get
		{
			return isSpecialCase;
		}
	}

	private void Start()
	{
	    // This only queues the element; its text or sprite changes in the manager's next Update.
	    LocalizationManager.Instance.NotifyOfLocalizableUIElement(this);
	}
}
