using System;
using UnityEngine;

/// <summary>
/// Settings screen.
/// </summary>
public class SettingsUIController : MonoBehaviour
{
    [HideInInspector]
    public string Name { get { return gameObject.name; } }

    public void ShowRestorePurchasesPopup()
    {
        throw new NotImplementedException("screens");
    }
}
