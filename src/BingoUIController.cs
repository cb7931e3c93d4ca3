/*
 * Runs the bingo screen. Initialize caches per-tile transforms and the stamp offset, and must run
 * before any other method that touches the tile arrays. SetCard clears the card, builds each
 * tile's content from its condition, lights completed tiles and stores the reward that
 * OnRewardShown later branches on. Show calls ConfigureDisplayMode, which shows either the card or
 * a cooldown hourglass, and Update then counts that cooldown down once per second. The Animator
 * triggers drive the visuals, and public callbacks such as OnStampCameIntoContactWithTile rely on
 * the tile index that StampTile stored earlier.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BingoUIController : MonoBehaviour, IUIController
{
    /// <summary>
    /// Assigned in Initialize rather than when the object loads, so it stays null until Initialize
    /// has run.
    /// </summary>
    public static BingoUIController instance;

    [SerializeField]
    private GameObject popUpParent;
    [SerializeField]
    private Text popUpText;
    [SerializeField]
    private GameObject tilesPanel;
    [SerializeField]
    private GameObject rewardPanel;
    [SerializeField]
	private GameObject hourglassPanel;
    [SerializeField]
	private Text countdownText;

    public GameObject[] tiles;
    public GameObject BingoBuySkinTile;
    public GameObject BingoCarrotsTile;
    public GameObject BingoHopsTile;
    public GameObject BingoHopsAndSkinTile;
    public GameObject BingoMountainTile;
    public GameObject BingoMountainAndSkinTile;
    public GameObject BingoSkinAndCarrotsTile;
    public GameObject BingoSkinAndPointsTile;
    public GameObject BingoPointsTile;
    public GameObject BingoSuperHopsAndSkinTile;
    public RectTransform anyLowerTile;
    public GameObject stampParent;
    public GameObject backButton;
    public Text upperRewardBanner;
    public Image rewardImage;
    public Text lowerRewardBanner;
	public GameObject inputBlocker;
    public Sprite carrotGroupSprite;

    /// <summary>
    /// Holds the stamp's vertical and depth offset from a lower tile, with x forced to zero. It is
    /// computed once in Initialize and added to a tile's position whenever a tile is stamped.
    /// </summary>
    private Vector3 STAMP_PARENT_OFFSET_FROM_TILE;

    /// <summary>
    /// These four arrays are filled in Initialize, and index i in each of them refers to tiles[i].
    /// </summary>
    private Transform[] tileRectTransforms;
    private Transform[] tileContentContainersRectTransforms;
    private GameObject[] stampRings;
    private GameObject[] stampRingAnimations;

    private Animator animator;
    private RectTransform stampParentRectTransform;
    /// <summary>
    /// Set by StampTile and read by OnStampCameIntoContactWithTile, so only the most recent stamp
    /// is remembered.
    /// </summary>
    private int indexOfTileBeingStamped;
	/// <summary>
	/// Decides whether Update runs the countdown, and is recomputed by each ConfigureDisplayMode
	/// call.
	/// </summary>
	private bool isBingoOnCooldown;

    /// <summary>
    /// countdownTimeSpan is the cooldown time still remaining, and ticker is the number of seconds
    /// left before it next drops by one second.
    /// </summary>
    private TimeSpan countdownTimeSpan;
	private float ticker;

    /// <summary>
    /// Stored by SetReward so that OnRewardShown can choose between the back button and the bunny
    /// store.
    /// </summary>
    private BingoReward bingoReward;

    [HideInInspector]
    public string Name => gameObject.name;

    private bool _wasShownFromMainMenu;
    public bool WasShownFromMainMenu
    {
        get
        {
            return _wasShownFromMainMenu;
        }
        set
        {
            _wasShownFromMainMenu = value;
        }
    }


    /// <summary>
    /// Caches everything the other methods index by tile, and publishes this instance through the
    /// static field.
    /// </summary>
    public void Initialize()
    {
        instance = this;

        // Every array below is sized to nine and indexed by tile, so any other tile count stops
        // here with a plain Exception.
        if (tiles.Length != 9)
            throw new Exception();

        // Begin caching rect transforms.
        tileRectTransforms = new RectTransform[9];
        for (int i = 0; i < 9; i++)
            tileRectTransforms[i] = tiles[i].GetComponent<RectTransform>();
        tileContentContainersRectTransforms = new Transform[9];
        stampRings = new GameObject[9];
        stampRingAnimations = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {

            // Each tile needs children named exactly "Content", "StampRing" and
            // "StampRingAnimation". Transform.Find returns null for a missing child, so reading
            // .gameObject on the missing ring would throw.
            tileContentContainersRectTransforms[i] = tileRectTransforms[i].Find("Content");
            stampRings[i] = tileRectTransforms[i].Find("StampRing").gameObject;
            stampRingAnimations[i] = tileRectTransforms[i].Find("StampRingAnimation").gameObject;


            // The static ring and its animated copy get the same random angle, so that swapping
            // one for the other in PlayStampAnimation does not visibly rotate the ring.
            float rotation = UnityEngine.Random.Range(0f, 360f);

            stampRings[i].transform.rotation = Quaternion.Euler(0f, 0f, rotation);
            stampRingAnimations[i].transform.rotation = Quaternion.Euler(0f, 0f, rotation);

        }
        // End caching rect transforms.

        animator = GetComponent<Animator>();
        stampParentRectTransform = stampParent.GetComponent<RectTransform>();

        // Uses world positions. Because x is zeroed, the stamp lands directly over a stamped tile
        // while keeping its original height above a lower tile. For example, with the stamp at
        // (100, 250) and anyLowerTile at (300, 50), the offset becomes (0, 200), and stamping a
        // tile at (500, 400) moves the stamp to (500, 600).
        STAMP_PARENT_OFFSET_FROM_TILE = stampParentRectTransform.position - anyLowerTile.position;
        STAMP_PARENT_OFFSET_FROM_TILE.x = 0;
    }

    /// <summary>
    /// Only moves the stamp and fires the "Stamp" trigger. The ring is switched on later, when
    /// OnStampCameIntoContactWithTile is called with the index stored here.
    /// </summary>
    public void StampTile(int tileIndex)
    {
        indexOfTileBeingStamped = tileIndex;

        Vector3 currentTilePosition = tileRectTransforms[indexOfTileBeingStamped].position;

        Vector3 newStampParentPosition = currentTilePosition + STAMP_PARENT_OFFSET_FROM_TILE;

        stampParentRectTransform.position = newStampParentPosition;

        animator.SetTrigger("Stamp");
    }

    /// <summary>
    /// Swaps the static ring for its animated version on the given tile.
    /// </summary>
    public void PlayStampAnimation(int tileIndex)
    {
        stampRingAnimations[tileIndex].SetActive(true);
        stampRings[tileIndex].SetActive(false);
        
    }

    public void PlayRewardAnimation()
    {
        animator.SetTrigger("PlayRewardAnimation");
    }

    /// <summary>
    /// Relies on StampTile having set indexOfTileBeingStamped first; otherwise it lights the ring
    /// of whichever tile was stamped last, or tile 0 by default.
    /// </summary>
    public void OnStampCameIntoContactWithTile()
    {
        stampRings[indexOfTileBeingStamped].SetActive(true);
    }

    /// <summary>
    /// Replaces the card with the reward panel. ConfigureDisplayMode resets both panels the next
    /// time the screen is shown.
    /// </summary>
    public void OnOldBingoCardHidden()
    {
        tilesPanel.SetActive(false);
        rewardPanel.SetActive(true);
    }

    /// <summary>
    /// A carrot reward returns to the back button after one second. Any other stored reward,
    /// including none, goes to the bunny store instead.
    /// </summary>
    public void OnRewardShown()
    {
        if (bingoReward is BingoCarrotReward)
        {
            StartCoroutine(ShowBackButtonAfterDelay_Coroutine(1f));
        }
        else
        {
            StartCoroutine(TakeToBunnyStoreAfterDelay(1f));
        }
    }

    private IEnumerator TakeToBunnyStoreAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        UIManager.Instance.ShowBunniesUI(false);
        UIManager.Instance.bunniesUI.OnShownFromBingo();
    }

    /// <summary>
    /// The button is first deactivated immediately so that ShowBackButton re-activates it, one
    /// frame after its trigger, from a known off state.
    /// </summary>
    private IEnumerator ShowBackButtonAfterDelay_Coroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        HideBackButton(true);
        ShowBackButton();
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount stays the same while the
    /// loop runs and every child is reached. Requires Initialize to have filled the arrays.
    /// </summary>
    private void Reset()
    {
        for (int i = 0; i < tileContentContainersRectTransforms.Length; i++)
        {
            for (int j = 0; j < tileContentContainersRectTransforms[i].childCount; j++)
                Destroy(tileContentContainersRectTransforms[i].GetChild(j).gameObject);
        }

        for (int i = 0; i < stampRings.Length; i++)
        {
            stampRings[i].SetActive(false);
            stampRingAnimations[i].SetActive(false);
        }
    }

    /// <summary>
    /// The tile at index i of the card is drawn into tiles[i]. Every condition except Buy reads
    /// t.Value.Value, and every variant that shows a skin reads t.Bunny.Value, so those nullables
    /// must be set for those cases.
    /// </summary>
    public void SetCard(BingoCard card)
    {
        Reset();

        for (int i = 0; i < card.Tiles.Length; i++)
        {
            BingoTile t = card.Tiles[i];
			// A condition not listed here gets no content, but its completion ring is still set
			// below.
			switch (t.Condition)
			{
				case BingoCondition.Buy:
					GameObject go = Instantiate(BingoBuySkinTile, tileContentContainersRectTransforms[i]);
					BingoUITileSetter tileSetter = go.GetComponent<BingoUITileSetter>();
					tileSetter.SetImage(BunniesManager.Instance.GetBunny(t.Bunny.Value).sprite);
					tileSetter.SetText(LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.Buy));
					break;
				case BingoCondition.Carrots:
					if (t.Bunny.HasValue)
					{
						GameObject gameObj = Instantiate(BingoSkinAndCarrotsTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(t.Value.Value.ToString());
						setter.SetImage(BunniesManager.Instance.GetBunny(t.Bunny.Value).sprite);
					}
					else
					{
						GameObject gameObj = Instantiate(BingoCarrotsTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(t.Value.Value.ToString());
					}
					break;
				case BingoCondition.Hops:
					if (t.Bunny.HasValue)
					{
						GameObject gameObj = Instantiate(BingoHopsAndSkinTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(t.Value.Value.ToString());
						setter.SetImage(BunniesManager.Instance.GetBunny(t.Bunny.Value).sprite);
					}
					else
					{
						GameObject gameObj = Instantiate(BingoHopsTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(t.Value.Value.ToString());
					}
					break;
				case BingoCondition.Mountain:
					if (t.Bunny.HasValue)
					{
						GameObject gameObj = Instantiate(BingoMountainAndSkinTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(t.Value.Value.ToString());
						setter.SetImage(BunniesManager.Instance.GetBunny(t.Bunny.Value).sprite);
					}
					else
					{
						GameObject gameObj = Instantiate(BingoMountainTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(t.Value.Value.ToString());
					}
					break;
				case BingoCondition.Points:
					if (t.Bunny.HasValue)
					{
						GameObject gameObj = Instantiate(BingoSkinAndPointsTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						// Each '_' in the localized points template is replaced by the tile's
						// number. The same substitution is used for plain points tiles.
						setter.SetText(LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.NumPoints).Replace("_", t.Value.Value.ToString()));
						setter.SetImage(BunniesManager.Instance.GetBunny(t.Bunny.Value).sprite);
					}
					else
					{
						GameObject gameObj = Instantiate(BingoPointsTile, tileContentContainersRectTransforms[i]);
						BingoUITileSetter setter = gameObj.GetComponent<BingoUITileSetter>();
						setter.SetText(LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.NumPoints).Replace("_", t.Value.Value.ToString()));
					}
					break;
			}

			// Completed tiles show the static ring immediately, without the stamp animation.
			if (t.IsCompleted)
			{
				stampRings[i].SetActive(true);
			}
		}

        // When the card has no reward, the previously stored bingoReward and banner are left
        // unchanged.
        if (card.Reward != null)
        {
            SetReward(card.Reward);
        }
    }

    /// <summary>
    /// Reads the tile from BingoSystemController's current card rather than from the card last
    /// passed to SetCard. Skin variants split the template on '_' and need at least two
    /// underscores, giving three parts. For Chinese, the bunny name goes after the first part and
    /// the value after the second; for every other language the order is reversed. For example,
    /// parts ["A", "B", "C"] with value 20 and name N give "ANB20C" in Chinese and "A20BNC"
    /// otherwise.
    /// </summary>
    private string GetPopUpText(int tileIndex)
    {
        BingoTile t = BingoSystemController.instance.CurrentCard.Tiles[tileIndex];
        switch (t.Condition)
        {
            case BingoCondition.Buy:
                // Buy tiles always need a bunny; Value.Value throws InvalidOperationException if
                // Bunny is null.
                return LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.Buy_).Replace("_", BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName);
            case BingoCondition.Carrots:
                if (t.Bunny.HasValue)
                {
                    if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified || LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.CollectCarrotsWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[1] + t.Value.Value + strings[2];
                        return toReturn;
                    }
                    else
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.CollectCarrotsWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + t.Value.Value + strings[1] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[2];
                        return toReturn;
                    }
                }
                else
                    return LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.CollectCarrots).Replace("_", t.Value.Value.ToString());
            case BingoCondition.Hops:
                if (t.Bunny.HasValue)
                {
                    if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified || LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.GetHopsWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[1] + t.Value.Value + strings[2];
                        return toReturn;
                    }
                    else
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.GetHopsWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + t.Value.Value + strings[1] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[2];
                        return toReturn;
                    }
                }
                else
                    return LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.GetHops).Replace("_", t.Value.Value.ToString());
            case BingoCondition.Mountain:
                if (t.Bunny.HasValue)
                {
                    if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified || LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.ReachMountainWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[1] + t.Value.Value + strings[2];
                        return toReturn;
                    }
                    else
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.ReachMountainWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + t.Value.Value + strings[1] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[2];
                        return toReturn;
                    }
                }
                else
                    return LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.ReachMountain).Replace("_", t.Value.Value.ToString());
            case BingoCondition.Points:
                if (t.Bunny.HasValue)
                {
                    if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified || LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.GetPointsWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[1] + t.Value.Value + strings[2];
                        return toReturn;
                    }
                    else
                    {
                        string toReturn = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.GetPointsWith);
                        string[] strings = toReturn.Split(new char[] { '_' });
                        toReturn = strings[0] + t.Value.Value + strings[1] + BunniesManager.Instance.GetBunny(t.Bunny.Value).BunnyName + strings[2];
                        return toReturn;
                    }
                }
                else
                    return LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.GetPoints).Replace("_", t.Value.Value.ToString());
            default:
                // Returned only for a condition not handled above.
                return "404: Error not found-uhhh?!?!?";
        }
    }

    /// <summary>
    /// The reward must be either a skin reward or a carrot reward, since anything that is not a
    /// skin is cast to BingoCarrotReward. The reward is stored only after the banner and image have
    /// been set.
    /// </summary>
    public void SetReward(BingoReward reward)
    {
        if (reward is BingoSkinReward)
        {
            BingoSkinReward r = (BingoSkinReward)reward;
            lowerRewardBanner.text = BunniesManager.Instance.GetBunny(r.SkinId).BunnyName;
            rewardImage.sprite = BunniesManager.Instance.GetBunny(r.SkinId).sprite;
        }
        else
        {
            BingoCarrotReward r = (BingoCarrotReward)reward;
            lowerRewardBanner.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.NumCarrots).Replace("_", "" + r.Value);
            rewardImage.sprite = carrotGroupSprite;
        }

        bingoReward = reward;
    }

    public void EnableInput()
    {
        // Input is blocked while the blocker object is active, so this deactivates it.
        inputBlocker.gameObject.SetActive(false);
    }

    public void DisableInput()
    {
        inputBlocker.gameObject.SetActive(true);
    }

    public void DisablePopUp()
    {
        popUpParent.SetActive(false);
    }

    /// <summary>
    /// Triggers are reset first so that a stale "HidePopup" cannot fire straight after "ShowPopup".
    /// The text must be set before the animation reveals it.
    /// </summary>
    public void ShowPopUp (int tileNumber)
    {
        ResetTriggers();

        popUpParent.SetActive(true);
        popUpText.text = GetPopUpText(tileNumber);
        animator.SetTrigger("ShowPopup");
    }

    /// <summary>
    /// The pop-up object is not deactivated here; DisablePopUp does that separately.
    /// </summary>
    public void HidePopup()
    {
        ResetTriggers();
        animator.SetTrigger("HidePopup");
    }

    public void Disable()
    {
        animator.StopPlayback();
        // Unlike Hide, this does not clear UIManager's active UI.
        gameObject.SetActive(false);
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// ConfigureDisplayMode runs first so the right panel is already active when the show animation
    /// starts. ResetTriggers comes after SetActive because it does nothing while the object is
    /// inactive.
    /// </summary>
    public void Show()
    {
		ConfigureDisplayMode();

        UIManager.Instance.ActiveUI = this;
        gameObject.SetActive(true);
        ResetTriggers();
        animator.SetTrigger("Show");
    }

	private void ConfigureDisplayMode()
	{
		// Remaining time is one day plus (last completion minus now), i.e. one day minus the time
		// elapsed. Completing 20 hours ago gives 24h − 20h = 4h, which means cooldown; completing
		// 30 hours ago gives −6h, which means the card is shown. The debug flag skips the cooldown
		// entirely.
		countdownTimeSpan = TimeSpan.FromSeconds(Constants.SECONDS_IN_A_DAY);
        countdownTimeSpan = countdownTimeSpan.Add(PlayerDataManager.Instance.LastTimeBingoCardWasCompleted - DateTime.Now);
        isBingoOnCooldown = countdownTimeSpan.TotalSeconds > 0 && !DebugOptions.NoBingoCooldown;

		if (isBingoOnCooldown)
		{
            rewardPanel.SetActive(false);
            tilesPanel.SetActive(false);
			hourglassPanel.SetActive(true);

			// Starts the ticker at the leftover fraction of a second so that later decrements land
			// on whole seconds. With 4:00:00.750 remaining, the ticker starts at 0.75.
			ticker = countdownTimeSpan.Milliseconds * .001f;
			UpdateCountdownText();
		}
		else
		{
			rewardPanel.SetActive(false);
			tilesPanel.SetActive(true);
			hourglassPanel.SetActive(false);
		}
	}

    /// <summary>
    /// The button object is activated one frame after the trigger by the coroutine below.
    /// </summary>
    public void ShowBackButton()
    {
        animator.SetTrigger("ShowBackButton");

        StartCoroutine(ShowBackButton_Coroutine());
    }

    private IEnumerator ShowBackButton_Coroutine()
    {
        yield return null;
        backButton.SetActive(true);
    }

    /// <summary>
    /// Immediate hiding deactivates the object without animating; otherwise only the animation
    /// trigger fires.
    /// </summary>
    public void HideBackButton(bool immediately)
    {
        if (immediately)
            backButton.SetActive(false);
        else
            animator.SetTrigger("HideBackButton");
    }

    /// <param name="immediately">Should the object be disabled in this frame.</param>
    public void Hide(bool immediately = false)
    {
        if ((UIManager.Instance.ActiveUI != null) && (UIManager.Instance.ActiveUI.Name == Name))
            UIManager.Instance.ActiveUI = null;
        
        if (!gameObject.activeSelf)
            return;

        if (immediately)
        {
            gameObject.SetActive(false);
            return;
        }

        ResetTriggers();
        animator.SetTrigger("Hide");
        HideBackButton(false);
    }

    /// <summary>
    /// Exiting is allowed only while the back button is active.
    /// </summary>
    public void OnBackClick()
    {
        if (backButton.gameObject.activeSelf)
            OnExited();
    }

    /// <summary>
    /// Does nothing while the object is inactive in the hierarchy. "Stamp", "PlayRewardAnimation"
    /// and the back-button triggers are not reset here.
    /// </summary>
    private void ResetTriggers()
    {
        if (!gameObject.activeInHierarchy)
            return;

        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
        animator.ResetTrigger("ShowPopup");
        animator.ResetTrigger("HidePopup");
    }

    /// <summary>
    /// Returns to wherever the screen was opened from, using the flag the caller set.
    /// </summary>
    public void OnExited()
    {
        if (WasShownFromMainMenu)
            UIManager.Instance.ShowMainMenuUI(true);
        else
            UIManager.Instance.ShowGameOverUI(GameManager.Instance.isNewHighscore, false);
    }

	/// <summary>
	/// While on cooldown, removes one second each time the ticker runs out and then refreshes the
	/// label.
	/// </summary>
	private void Update()
	{
		if (isBingoOnCooldown)
		{
			ticker -= Time.deltaTime;

			if (ticker <= 0)
			{
            	countdownTimeSpan = countdownTimeSpan.Add(Constants.MINUS_ONE_SECOND);

            // TimeSpan components share the sign of the whole value, so Seconds only turns
            // negative once the total passes zero; for example, 00:00:00 minus one second gives
            // −1. ConfigureDisplayMode then recomputes from the stored completion time and
            // switches back to the card.
            if (countdownTimeSpan.Seconds < 0) // The timer hits 00:00:0-1.
            {
                ConfigureDisplayMode();
                return;
            }

				UpdateCountdownText();

				// Every later decrement happens one full second after the one before.
				ticker = 1;
			}
		}
	}

	/// <summary>
	/// Each field is padded to two digits, so 4h 5m 7s shows as "04:05:07". Only the hours, minutes
	/// and seconds components are used.
	/// </summary>
	private void UpdateCountdownText()
	{
		countdownText.text = countdownTimeSpan.Hours.ToString("D2") + ":" + countdownTimeSpan.Minutes.ToString("D2") + ":" + countdownTimeSpan.Seconds.ToString("D2");
	}
}
