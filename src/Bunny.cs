/*
 * Wraps one playable bunny: its body and outline animators, a smack object, optional jump audio,
 * and the props and frequencies for its theme's scenery. Animate and SetLandingSpeed drive the
 * body animator and, when assigned, the outline animator together, clearing all six known triggers
 * first so both stay in step. Smack, Drown and ResetBunny switch between the normal, smacked and
 * sunk looks, with ResetBunny undoing the other two. Awake gathers the outline's sprite renderers
 * into a dictionary, and Update and OnWillRenderObject then push each piece's world scale into its
 * material.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bunny : MonoBehaviour {
    #region References
    [Header("References")]

    public Sprite sprite;
    public Animator bunny;
    public Animator outline;
    public GameObject smack;
    #endregion

    #region Audio
    [Header("Audio")]

    public BunnyAudio jumpAudio;
    #endregion

    #region Properties
    [Header("Properties")]

    [SerializeField] private LocalizableElementId bunnyNameId;
    public string BunnyName {
        get {
            // Looked up on every read, so the name follows the current localization rather than a
            // cached string.
            return LocalizationDictionary.Instance.GetLocalizedElement(bunnyNameId);
        }
    }

    public BunniesManager.BunnyId bunnyId;

    public bool IsOwned {
        get {
            // Nothing is stored here; ownership is read from player data by bunnyId each time.
            return PlayerDataManager.Instance.GetBunnyOwnership(bunnyId);
        }
    }
    #endregion

    #region Environment
    [Header("Environment")]

    [SerializeField] private ThemeId themeId;
    public ThemeId ThemeId {
        get {
            return themeId;
        }
    }

    [SerializeField] private Sprite foregroundProp;
    public Sprite ForegroundProp {
        get {
            return foregroundProp;
        }
    }

    [SerializeField] private Sprite nearBackgroundProp;
    public Sprite NearBackgroundProp {
        get {
            return nearBackgroundProp;
        }
    }

    [SerializeField] private Sprite farBackgroundProp;
    public Sprite FarBackgroundProp {
        get {
            return farBackgroundProp;
        }
    }

    [SerializeField] private bool canPropsBeFlipped;
    public bool CanPropsBeFlipped {
        get {
            return canPropsBeFlipped;
        }
    }

    /// <summary>
    /// The inspector limits both frequencies to 0..1; they are exposed read-only for other code to
    /// use.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)] private float nearBackgroundPropFrequency;
    public float NearBackgroundPropFrequency {
        get {
            return nearBackgroundPropFrequency;
        }
    }

    [SerializeField, Range(0.0f, 1.0f)] private float farBackgroundPropFrequency;
    public float FarBackgroundPropFrequency {
        get {
            return farBackgroundPropFrequency;
        }
    }
    #endregion

    #region Appearance
    /// <summary>
    /// Depths used by Drown, which changes only z. Drown() puts localPosition z at 10 and
    /// Drown(false) puts it back at 0, keeping x and y.
    /// </summary>
    private float Z_NORMAL = 0.0f;
    private float Z_DROWNED = 10.0f;
    /// <summary>
    /// Reused buffer, so Drown builds no new vector on each call.
    /// </summary>
    private Vector3 drownedPosition = new Vector3();

    /// <summary>
    /// Outline child transform to its renderer, built by FindOutlineElements and walked every frame
    /// by ScaleOutlineElements.
    /// </summary>
    private Dictionary<Transform, SpriteRenderer> outlineElements;
    #endregion

    private void Awake() {
        FindOutlineElements();
    }

    private void Update() {
        ScaleOutlineElements();
    }

    #region Activation/Deactivation
    public void Enable() {
        gameObject.SetActive(true);
    }

    public void Disable() {
        gameObject.SetActive(false);
    }
    #endregion

    #region Animations
    /// <summary>
    /// Resetting first stops a trigger that was set earlier but not yet consumed from firing after
    /// the new one.
    /// </summary>
    public void Animate(string animationTrigger) {
        ResetTriggers();
        bunny.SetTrigger(animationTrigger);
        if (outline != null) {
            outline.SetTrigger(animationTrigger);
        }
    }

    public void SetLandingSpeed(float landingSpeed) {
        bunny.SetFloat("LandingSpeed", landingSpeed);
        if (outline != null) {
            outline.SetFloat("LandingSpeed", landingSpeed);
        }
    }
    #endregion

    #region Reset
    /// <summary>
    /// Shows the body and outline again, hides the smack and returns z to Z_NORMAL, reversing both
    /// Smack and Drown.
    /// </summary>
    public void ResetBunny() {
        bunny.gameObject.SetActive(true);
        outline.gameObject.SetActive(true);
        smack.gameObject.SetActive(false);
        Drown(false);
    }
    #endregion

    #region Smack      
    /// <summary>
    /// Swaps the animated body and outline for the smack object; ResetBunny reverses this.
    /// </summary>
    public void Smack() {
        bunny.gameObject.SetActive(false);
        outline.gameObject.SetActive(false);
        smack.gameObject.SetActive(true);
    }
    #endregion

    #region Drown
    public void Drown(bool isDrowned = true) {
        // Only z changes. For example, at (3, 2, 0) a call with isDrowned true gives (3, 2, 10).
        drownedPosition.Set(transform.localPosition.x, transform.localPosition.y, isDrowned ? Z_DROWNED : Z_NORMAL);
        transform.localPosition = drownedPosition;
    }
    #endregion

    #region JumpAudio
    /// <summary>
    /// Jump audio is optional; both calls do nothing when it is unassigned.
    /// </summary>
    public void Mute() {
        if (jumpAudio != null) {
            jumpAudio.Mute();
        }
    }

    public void UnMute() {
        if (jumpAudio != null) {
            jumpAudio.UnMute();
        }
    }
    #endregion

    #region Outline
    /// <summary>
    /// Clearing instead of reallocating lets the method be called again to rebuild the map from the
    /// outline's current children.
    /// </summary>
    public void FindOutlineElements() {
        if (outlineElements == null) {
            outlineElements = new Dictionary<Transform, SpriteRenderer>();
        } else {
            outlineElements.Clear();
        }

        // GetComponentsInChildren also returns a renderer on outline's own GameObject and, with no
        // argument, skips inactive ones.
        SpriteRenderer[] spriteRenderers = outline.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
            outlineElements.Add(spriteRenderer.transform, spriteRenderer);
        }
    }

    private void ScaleOutlineElements() {
        // Fallback for a call that comes before Awake has built the map.
        if (outlineElements == null) {
            FindOutlineElements();
        }

        foreach (KeyValuePair<Transform, SpriteRenderer> outlineElement in outlineElements) {
            Transform outlineElementTransform = outlineElement.Key;
            SpriteRenderer outlineElementSpriteRenderer = outlineElement.Value;
            // Reading material gives the renderer its own material instance, so each piece gets
            // its own values. lossyScale is the world scale: a child at 0.5 under a parent at 2
            // sends 1.
            outlineElementSpriteRenderer.material.SetFloat("horizontalScale", outlineElementTransform.lossyScale.x);
            outlineElementSpriteRenderer.material.SetFloat("verticalScale", outlineElementTransform.lossyScale.y);
        }
    }

    /// <summary>
    /// Runs again just before rendering, so scale changes made after Update are still sent to the
    /// materials.
    /// </summary>
    private void OnWillRenderObject() {
        ScaleOutlineElements();
    }

    /// <summary>
    /// Clears all six triggers that Animate may set, on the body and, when present, on the outline.
    /// </summary>
    private void ResetTriggers() {
        bunny.ResetTrigger("Idle");
        bunny.ResetTrigger("Squash");
        bunny.ResetTrigger("Wiggle");
        bunny.ResetTrigger("Unsquash");
        bunny.ResetTrigger("Jump");
        bunny.ResetTrigger("Land");
        if (outline != null) {
            outline.ResetTrigger("Idle");
            outline.ResetTrigger("Squash");
            outline.ResetTrigger("Wiggle");
            outline.ResetTrigger("Unsquash");
            outline.ResetTrigger("Jump");
            outline.ResetTrigger("Land");
        }
    }
    #endregion
}
