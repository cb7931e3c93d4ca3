/*
 * Owns the current bingo card: it loads the card from a binary file at startup, saves it after
 * every change and hands it to the UI. After each run, CheckForNewMatches scores the card and, if
 * tiles were completed, starts StampCoroutine to stamp them one by one. A completed card then
 * animates its line and claims its reward. It is replaced by a new card whose difficulty follows
 * the number of skin rewards won, and this starts the cooldown read by IsBingoAvailable. The
 * static instance is set in Awake and used by BingoCard and the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class BingoSystemController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; BingoCard.GenerateReward reaches the controller through it.
	/// </summary>
	public static BingoSystemController instance;

	public const int BINGO_COOLDOWN = Constants.SECONDS_IN_A_DAY;
	/// <summary>
	/// Appended to Application.persistentDataPath; the file holds BinaryFormatter output despite
	/// its extension.
	/// </summary>
	private const string BINGO_CARD_SAVE_PATH = "/bingo.txt";
	private const float DELAY_TO_START_STAMPING = 1.333f;
	private const float DELAY_BETWEEN_EVERY_STAMP = 0.5f;
	private const float DELAY_AFTER_LAST_STAMP = 1f;
	private const float DELAY_TO_START_STAMP_ANIMATIONS = 1f;
	private const float DURATION_OF_STAMP_FLASHING = 0.5f;
	private const float DELAY_BETWEEN_STAMP_ANIMATIONS = 0.15f;

	private BingoCard currentCard;

	[SerializeField()]
	private Bunny[] bingoBunnies;

	public BingoCard CurrentCard
	{
		get { return this.currentCard; }
	}

	public bool IsBingoAvailable
	{
		get 
		{
			if (DebugOptions.NoBingoCooldown)
			{
				return true;
			}
			// True once more than BINGO_COOLDOWN seconds have passed since the last completed
			// card, measured in local time.
			return (DateTime.Now - PlayerDataManager.Instance.LastTimeBingoCardWasCompleted).TotalSeconds > BINGO_COOLDOWN;
		}
	}

	void Awake()
	{
		instance = this;
		LoadCard();
	}

	/// <summary>
	/// Start runs after Awake, so the card loaded there is ready to hand to the UI.
	/// </summary>
	private void Start()
	{
		BingoUIController.instance.SetCard(this.currentCard);
	}

	void LoadCard()
	{
		// A missing save file or the debug flag produces a new Easy card, which is saved at once
		// so the next launch loads it.
		if(!System.IO.File.Exists(Application.persistentDataPath + BINGO_CARD_SAVE_PATH) || DebugOptions.ForceNewBingoCard)
		{
			this.currentCard = new BingoCard(BingoDifficulty.Easy);
			this.currentCard.Generate();
			this.SaveCard();
		}
		else
		{
			using(FileStream fileStream = new FileStream(Application.persistentDataPath + BINGO_CARD_SAVE_PATH, FileMode.Open))
			{
				BinaryFormatter formatter = new BinaryFormatter();

				this.currentCard = (BingoCard)formatter.Deserialize(fileStream);
			}
		}
	}

	void SaveCard()
	{
		if(this.currentCard != null)
		{	
			using(FileStream fileStream = new FileStream(Application.persistentDataPath + BINGO_CARD_SAVE_PATH, FileMode.Create))
			{
				BinaryFormatter formatter = new BinaryFormatter();

				formatter.Serialize(fileStream, this.currentCard);
			}
		}
	}

	/// <summary>
	/// Discards the current card for a new Easy card and refreshes the UI.
	/// </summary>
	public void OnResetPlayerData()
	{
		this.currentCard = new BingoCard(BingoDifficulty.Easy);
		this.currentCard.Generate();
		this.SaveCard();
		BingoUIController.instance.SetCard(this.currentCard);
	}

	/// <summary>
	/// Scores the card for a finished run and saves it so completed tiles persist. Returns true,
	/// and starts stamping, only when at least one tile was newly completed.
	/// </summary>
	public bool CheckForNewMatches(BunniesManager.BunnyId bunny, int score, int mountainReached, int numCarrots, int numHops, int numSuperHops)
	{
		int[] indices = this.currentCard.CheckForNewMatches(bunny, score, mountainReached, numCarrots, numHops, numSuperHops);
		this.SaveCard();

		if(indices.Length != 0)
		{
			int[] indicesToStampNow;

			// Once the card is won, only new tiles on the winning line are stamped. Example: new
			// indices {1, 4, 7} with winning line {0, 4, 8} stamp only tile 4.
			if(this.currentCard.IsCompleted)
			{
				int[] winningCombination = this.currentCard.WinningCombination;
				List<int> indicesInWinningCombinationMatchedNow = new List<int>(9);

				{
					for(int newIndicesIndex = 0; newIndicesIndex < indices.Length; newIndicesIndex++)
					{
						for(int winIndex = 0; winIndex < winningCombination.Length; winIndex++)
						{
							if(indices[newIndicesIndex] == winningCombination[winIndex])
							{
								indicesInWinningCombinationMatchedNow.Add(winningCombination[winIndex]);
								break;
							}
						}
					}
				}

				indicesToStampNow = indicesInWinningCombinationMatchedNow.ToArray();
			} 
			else
			{
				indicesToStampNow = indices;
			}

			UIManager.Instance.ShowBingoUI(false);
			StartCoroutine(StampCoroutine(indicesToStampNow));

			return true;
		}

		return false;
	}

	/// <summary>
	/// Example timing for three tiles: the first stamp comes after 1.333 s and the last at 2.333 s.
	/// One second later, either the back button appears or the winning line animates in 0.15 s
	/// steps.
	/// </summary>
	private IEnumerator StampCoroutine(int[] indicesOfTilesToStamp)
	{
		yield return new WaitForSeconds(DELAY_TO_START_STAMPING);

		int numTilesToStamp = indicesOfTilesToStamp.Length;

		for(int stampIndex = 0; stampIndex < numTilesToStamp; stampIndex++)
		{
			BingoUIController.instance.StampTile(indicesOfTilesToStamp[stampIndex]);
			
			if(stampIndex < numTilesToStamp - 1)
			{
				yield return new WaitForSeconds(DELAY_BETWEEN_EVERY_STAMP);
			}
		}

		if(this.currentCard.IsCompleted)
		{
			int[] winningCombination = this.currentCard.WinningCombination;

			yield return new WaitForSeconds(DELAY_AFTER_LAST_STAMP);

			for(int animIndex = 0; animIndex < winningCombination.Length; animIndex++)
			{
				BingoUIController.instance.PlayStampAnimation(winningCombination[animIndex]);
				yield return new WaitForSeconds(DELAY_BETWEEN_STAMP_ANIMATIONS);
			}

			yield return new WaitForSeconds(DURATION_OF_STAMP_FLASHING);
			BingoUIController.instance.PlayRewardAnimation();
			// Claim must run before GenerateNewBingoCard, which reads the old card's reward type
			// and then replaces currentCard, leaving no reward to claim.
			this.currentCard.Reward.Claim();

			this.GenerateNewBingoCard();

			// The new card is not pushed to the UI here; OnOldRewardHidden does that.
			PlayerDataManager.Instance.LastTimeBingoCardWasCompleted = DateTime.Now;
			GooglePlayGamesManager.Instance.TriggerAchievement(GooglePlayGamesManager.Achievements.Bingo);
		}
		else
		{
			yield return new WaitForSeconds(DELAY_AFTER_LAST_STAMP);
			BingoUIController.instance.ShowBackButton();
		}
	}

	/// <summary>
	/// Builds the next card and saves it. Difficulty comes from the skin-reward count: 0 to 1 gives
	/// Easy, 2 to 4 Medium, and 5 or more Hard.
	/// </summary>
	private void GenerateNewBingoCard()
	{
		//It's only when skin rewards are claimed that the difficulty should change 
		//If the player gets carrots, they don't matter
		if(this.currentCard != null && this.currentCard.Reward is BingoSkinReward)
		{
			PlayerDataManager.Instance.NumBingoCardsCompleted++;
		}

		BingoDifficulty difficulty;
		int numBingosCompleted = PlayerDataManager.Instance.NumBingoCardsCompleted;

		// Example: a third skin reward raises the count to 3, which gives Medium.
		if(numBingosCompleted <= 1)
		{
			difficulty = BingoDifficulty.Easy;
		}
		else if(numBingosCompleted <= 4)
		{
			difficulty = BingoDifficulty.Medium;
		}
		else
		{
			difficulty = BingoDifficulty.Hard;
		}
		this.currentCard = new BingoCard(difficulty);
		this.currentCard.Generate();
		this.SaveCard();
	}

	public void OnOldRewardHidden()
	{
		BingoUIController.instance.SetCard(this.currentCard);
	}

	public void OnNewBingoCardShown()
	{
		BingoUIController.instance.HideBackButton(true);
		BingoUIController.instance.ShowBackButton();
	}

	/// <summary>
	/// Picks uniformly among the inspector bunnies not yet owned, or returns null when all of them
	/// are owned.
	/// </summary>
	public Bunny GetRandomLockedBingoBunny()
	{
		List<Bunny> lockedBunnies = new List<Bunny>();

		foreach(Bunny bunny in this.bingoBunnies)
		{
			if(!bunny.IsOwned)
			{
				lockedBunnies.Add(bunny);	
			}
		}

		if(lockedBunnies.Count == 0)
		{
			return null;
		}

		return lockedBunnies[UnityEngine.Random.Range(0, lockedBunnies.Count)];
	}
}
