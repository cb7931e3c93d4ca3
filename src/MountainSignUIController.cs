/*
 * Moves one shared text label onto the newest planted sign and shows that mountain's one-based
 * number. Awake stores the component in the static instance, so the last controller to wake is the
 * one callers reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class MountainSignUIController : MonoBehaviour {

    // -- INSTANCE MEMBERS -- //
    public static MountainSignUIController instance;

    private Text mountainSignText;
    private RectTransform mountainSignRectTransform;
    private readonly Vector3 MOUNTAIN_TEXT_OFFSET = new Vector3(0f, 0.46f, 0f);


    // -- EVENT FUNCTIONS -- //
    private void Awake() {
        instance = this;
        CacheComponents();
    }


    // -- INIT HELPERS -- //
    private void CacheComponents() {
        mountainSignText      = GetComponent<Text>();
        mountainSignRectTransform = GetComponent<RectTransform>();
    }


    // -- USER INPUT -- //
    public void OnNewSignPlanted(Vector3 signPosition, int mountainNumber) {
        // The offset lifts the label 0.46 units above the sign; a sign at y 2 puts the text at y
        // 2.46.
        mountainSignRectTransform.position = signPosition + MOUNTAIN_TEXT_OFFSET;
        mountainSignText.text = (mountainNumber + 1).ToString();
    }
}
