/*
 * Builds and scores a 3x3 bingo card. Each tile asks for a run goal (carrots, hops, points,
 * mountain reached) or for the purchase of a shop bunny. Generate must be called after the
 * constructor to fill the nine tiles. GenerateTiles draws from per-difficulty pools of conditions,
 * threshold values and bunnies, and removes each pick so a card rarely repeats a goal. After each
 * run, CheckForNewMatches has every tile verify itself and then looks for a full row, column or
 * diagonal; the first completed line fixes the winning combination and draws the reward once. The
 * card, its tiles and its reward are serialized together as one object graph.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BingoCard
{
	/// <summary>
	/// Shop bunnies grouped into tiers. The static constructor fills them once; they are read for
	/// Buy tiles and for the chance of adding unowned bunnies to restricted goals.
	/// </summary>
	private static List<BunniesManager.BunnyId> easyShopBunnies;
	private static List<BunniesManager.BunnyId> mediumShopBunnies;
	private static List<BunniesManager.BunnyId> hardShopBunnies;

	/// <summary>
	/// Nine tiles in row-major order, so index = 3 * row + column. Entries are null until Generate
	/// fills them, so Generate must run before CheckForNewMatches.
	/// </summary>
	private BingoTile[] tiles;
	private BingoDifficulty difficulty;
	private bool isCompleted;
	/// <summary>
	/// Null until the card is completed; afterwards it holds the three tile indices of the first
	/// line found.
	/// </summary>
	private int[] winningCombination;
	/// <summary>
	/// Null until the card is completed; only GenerateReward sets it.
	/// </summary>
	private BingoReward reward;

	static BingoCard()
	{
		easyShopBunnies = new List<BunniesManager.BunnyId>(7);
		easyShopBunnies.Add(BunniesManager.BunnyId.SPOOKYBUNNY);
		easyShopBunnies.Add(BunniesManager.BunnyId.POOBUNNY);

		mediumShopBunnies = new List<BunniesManager.BunnyId>(7);
		mediumShopBunnies.Add(BunniesManager.BunnyId.SHINYBUNNY);
		mediumShopBunnies.Add(BunniesManager.BunnyId.RETROBUNNY);
		mediumShopBunnies.Add(BunniesManager.BunnyId.GHOSTBUNNY);
		mediumShopBunnies.Add(BunniesManager.BunnyId.SENIORBUNNY);
		mediumShopBunnies.Add(BunniesManager.BunnyId.UNICORNBUNNY);
		mediumShopBunnies.Add(BunniesManager.BunnyId.PIRATEBUNNY);

		hardShopBunnies = new List<BunniesManager.BunnyId>(7);
		hardShopBunnies.Add(BunniesManager.BunnyId.FROSTYBUNNY);
		hardShopBunnies.Add(BunniesManager.BunnyId.CAVEBUNNY);
		hardShopBunnies.Add(BunniesManager.BunnyId.PRINCESSBUNNY);
		hardShopBunnies.Add(BunniesManager.BunnyId.BOSSBUNNY);
		hardShopBunnies.Add(BunniesManager.BunnyId.GLADIATORBUNNY);
		hardShopBunnies.Add(BunniesManager.BunnyId.ASTROBUNNY);
	}

	public BingoCard(BingoDifficulty difficulty)
	{
		this.difficulty = difficulty;
		this.tiles = new BingoTile[9];
	}

	public BingoTile[] Tiles
	{
		get { return this.tiles; }
	}

	public bool IsCompleted
	{
		get { return this.isCompleted; }
	}

	public int[] WinningCombination
	{
		get { return this.winningCombination; }
	}

	public BingoReward Reward
	{
		get { return this.reward; }
	}

	public void Generate()
	{
		this.GenerateTiles();
	}

	private void GenerateTiles()
	{
		// The loop below removes each pick from these lists, so a condition slot, threshold value
		// or bunny is used at most once per card.
		List<BunniesManager.BunnyId> bunnies = GetListOfBunnies(this.difficulty);
		List<BingoCondition> conditions = GetListOfConditions(this.difficulty);
		List<BunniesManager.BunnyId> bunniesLeftToBuy = GetListOfBunniesLeftToBuy(this.difficulty);
		Dictionary<BingoCondition, List<int>> conditionValues = new Dictionary<BingoCondition, List<int>>();
		conditionValues.Add(BingoCondition.Carrots, GetConditionValues(BingoCondition.Carrots, this.difficulty));
		conditionValues.Add(BingoCondition.Hops, GetConditionValues(BingoCondition.Hops, this.difficulty));
		conditionValues.Add(BingoCondition.Points, GetConditionValues(BingoCondition.Points, this.difficulty));
		conditionValues.Add(BingoCondition.Mountain, GetConditionValues(BingoCondition.Mountain, this.difficulty));

		// For each tile, draws a condition without replacement from the pool and rerolls it if its
		// values have run out. It then attaches an optional bunny and a threshold value.
		for(int tileIndex = 0; tileIndex < this.tiles.Length; tileIndex++)
		{
			int randomIndex = UnityEngine.Random.Range(0, conditions.Count);
			BingoCondition chosenCondition = conditions[randomIndex];
			conditions.RemoveAt(randomIndex);

			// Buy needs no value, so only non-Buy conditions are rerolled. Rerolls come from
			// GetRandomNonBuyBingoCondition rather than the pool, so they can exceed the pool's
			// two-per-condition count. Example: on Easy, Mountain has only values 2 and 3, so a
			// third Mountain pick is rerolled until a condition with values left comes up.
			while(chosenCondition != BingoCondition.Buy && conditionValues[chosenCondition].Count == 0)
			{
				chosenCondition = GetRandomNonBuyBingoCondition();	
			}

			BunniesManager.BunnyId? chosenBunny = null;

			// A Buy tile takes one bunny from the tier list. If none are left to buy, the tile
			// becomes a random non-Buy goal that still has values remaining.
			if(chosenCondition == BingoCondition.Buy)
			{
				if(bunniesLeftToBuy.Count == 0)
				{
					chosenCondition = GetRandomNonBuyBingoCondition();
					while(conditionValues[chosenCondition].Count == 0)
					{
						chosenCondition = GetRandomNonBuyBingoCondition();						
					}
				}
				else
				{
					int randomBunnyIndex = UnityEngine.Random.Range(0, bunniesLeftToBuy.Count);
					chosenBunny = bunniesLeftToBuy[randomBunnyIndex];
					bunniesLeftToBuy.RemoveAt(randomBunnyIndex);
				}
			}

			// Also covers a Buy that was turned into a goal above. With even odds, and while
			// bunnies remain, the goal is restricted to one bunny, which is then removed from the
			// pool.
			if(chosenCondition == BingoCondition.Points || 
				chosenCondition == BingoCondition.Carrots || 
				chosenCondition == BingoCondition.Hops ||
				chosenCondition == BingoCondition.Mountain)
			{
				if(UnityEngine.Random.value <= 0.5f && bunnies.Count > 0)
				{	
					int randomBunnyIndex = UnityEngine.Random.Range(0, bunnies.Count);
					chosenBunny = bunnies[randomBunnyIndex];
					bunnies.RemoveAt(randomBunnyIndex);
				}
			}

			// Buy tiles keep -1, because their check never reads the value.
			int condionValue = -1;

			if(chosenCondition != BingoCondition.Buy)
			{
				List<int> listOfValues = conditionValues[chosenCondition];
				int valueIndex = UnityEngine.Random.Range(0, listOfValues.Count);
				condionValue = listOfValues[valueIndex];
				listOfValues.RemoveAt(valueIndex);
			}

			BingoTile newTile = new BingoTile(chosenBunny, chosenCondition, condionValue);

			// Debug shortcut: every tile becomes an unrestricted goal of 1 mountain or 1 carrot,
			// so any run completes the card.
			if (DebugOptions.EasyBingo)
			{
				if (UnityEngine.Random.value <= 0.5f)
				{
					newTile = new BingoTile(null, BingoCondition.Mountain, 1);
				}
				else
				{
					newTile = new BingoTile(null, BingoCondition.Carrots, 1);
				}
			}
			
			this.tiles[tileIndex] = newTile;
		}
	}

	/// <summary>
	/// Draws the completion reward: with even odds a skin for a locked bingo bunny, otherwise
	/// carrots. GetRandomLockedBingoBunny returns null once every bingo bunny is owned, and then
	/// carrots are always given.
	/// </summary>
	public void GenerateReward()
	{
		Bunny randomLockedBunny = BingoSystemController.instance.GetRandomLockedBingoBunny();

		if(UnityEngine.Random.value <= 0.5f && randomLockedBunny != null)
		{
			this.reward = new BingoSkinReward(randomLockedBunny.bunnyId);
		}
		else
		{
			float carrotValueGenerator = UnityEngine.Random.value;
			int value;

			// These thresholds split the roll into about a third each: 0.2 gives 30, 0.5 gives
			// 100, 0.9 gives 300.
			if(carrotValueGenerator <= 0.33f)
			{
				value = 30;
			}
			else if(carrotValueGenerator <= 0.67f)
			{
				value = 100;
			}
			else
			{
				value = 300;
			}

			this.reward = new BingoCarrotReward(value);
		}
	}

	/// <summary>
	/// Verifies every tile against one finished run and returns the indices of the tiles completed
	/// by this call. Verify returns false for tiles that are already complete, so each index is
	/// reported only once over the card's life. Card completion is recorded only the first time a
	/// line is found.
	/// </summary>
	public int[] CheckForNewMatches(BunniesManager.BunnyId bunny, int score, int mountainReached, int numCarrots, int numHops, int numSuperHops)
	{
		List<int> tileIndicesToStamp = new List<int>();
		bool wasCompleted = this.isCompleted;

		for(int i = 0; i < this.tiles.Length; i++)
		{
			bool hasProduceNewMatch = this.tiles[i].Verify(bunny, score, mountainReached, numCarrots, numHops, numSuperHops);

			if(hasProduceNewMatch)
			{
				tileIndicesToStamp.Add(i);
			}
		}

		List<int> indices = new List<int>();
		bool hasMatch = true;

		// Scans the rows and stops at the first complete one. If none is complete, indices ends up
		// holding the last row with hasMatch false, so the guard below ignores it.
		for(int rowIndex = 0; rowIndex < 3; rowIndex++)
		{
			indices.Clear();
			hasMatch = true;

			for(int columnIndex = 0; columnIndex < 3; columnIndex++)
			{
				// Example: row 1, column 2 is tile 5.
				indices.Add(3 * rowIndex + columnIndex);

				if(!this.tiles[3 * rowIndex + columnIndex].IsCompleted)
				{
					hasMatch = false;
				}
			}

			if(hasMatch)
			{
				break;
			}
		}

		if(hasMatch && !this.isCompleted)
		{
			this.isCompleted = true;
			this.winningCombination = indices.ToArray();
		}

		// Columns are checked even when a row matched, but the isCompleted guard keeps the row as
		// the winning combination.
		for(int columnIndex = 0; columnIndex < 3; columnIndex++)
		{
			indices.Clear();
			hasMatch = true;

			for(int rowIndex = 0; rowIndex < 3; rowIndex++)
			{
				indices.Add(3 * rowIndex + columnIndex);

				if(!this.tiles[3 * rowIndex + columnIndex].IsCompleted)
				{
					hasMatch = false;
				}
			}

			if(hasMatch)
			{
				break;
			}
		}

		if(hasMatch && !this.isCompleted)
		{
			this.isCompleted = true;
			this.winningCombination = indices.ToArray();
		}

		// Diagonals are tested last, the main one and then the anti-diagonal, each only if no line
		// was found yet.
		if(!this.isCompleted && this.tiles[0].IsCompleted && this.tiles[4].IsCompleted && this.tiles[8].IsCompleted)
		{
			this.isCompleted = true;
			this.winningCombination = new int[]{0, 4, 8};
		}

		if(!this.isCompleted && this.tiles[2].IsCompleted && this.tiles[4].IsCompleted && this.tiles[6].IsCompleted)
		{
			this.isCompleted = true;
			this.winningCombination = new int[]{2, 4, 6};
		}

		// The reward is drawn once, when the card is completed; later checks keep it.
		if(this.isCompleted && !wasCompleted)
		{
			this.GenerateReward();
			// The UI receives the reward as soon as it is drawn; StampCoroutine claims it later,
			// after the animations.
			BingoUIController.instance.SetReward(this.reward);
		}

		return tileIndicesToStamp.ToArray();
	}

	/// <summary>
	/// Starts from the owned bunnies and, on about one call in three, adds unowned shop bunnies.
	/// Easy and Medium add from the easy tier, Hard from the medium tier. A goal tile may be
	/// restricted to any bunny in the result.
	/// </summary>
	private List<BunniesManager.BunnyId> GetListOfBunnies(BingoDifficulty difficulty)
	{
		List<BunniesManager.BunnyId> bunnies = BunniesManager.Instance.GetListOfOwnedBunnies();

		if(UnityEngine.Random.value <= 0.33f)
		{
			switch(difficulty)
			{
				case BingoDifficulty.Easy:
				{
					foreach(BunniesManager.BunnyId bun in easyShopBunnies)
					{
						if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
						{
							bunnies.Add(bun);
						}
					}

					break;
				}
				case BingoDifficulty.Medium:
				{
					foreach(BunniesManager.BunnyId bun in easyShopBunnies)
					{
						if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
						{
							bunnies.Add(bun);
						}
					}

					break;
				}
				case BingoDifficulty.Hard:
				{
					foreach(BunniesManager.BunnyId bun in mediumShopBunnies)
					{
						if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
						{
							bunnies.Add(bun);
						}
					}

					break;
				}
			}
		}

		return bunnies;
	}

	//Number of each tile type
	//This is what determines the chances of each type of tile
	private List<BingoCondition> GetListOfConditions(BingoDifficulty difficulty)
	{
		// Ten entries for nine tiles, so exactly one entry is left undrawn on every card.
		return new List<BingoCondition>()
		{
			BingoCondition.Buy,
			BingoCondition.Buy,
			BingoCondition.Carrots,
			BingoCondition.Carrots,
			BingoCondition.Hops,
			BingoCondition.Hops,
			BingoCondition.Mountain,
			BingoCondition.Mountain,
			BingoCondition.Points,
			BingoCondition.Points,
		};
	}

	/// <summary>
	/// Returns a new list of thresholds for one goal at one difficulty; Buy and any difficulty not
	/// listed fall through to an empty list. GenerateTiles consumes each list, so its length caps
	/// how many tiles of that goal a card gets before rerolls.
	/// </summary>
	private List<int> GetConditionValues(BingoCondition condition, BingoDifficulty difficulty)
	{
		switch(difficulty)
		{
			case BingoDifficulty.Easy:
			{
				switch(condition)
				{
					case BingoCondition.Carrots:
					{
						return new List<int>(){20, 30, 40};
					}
					case BingoCondition.Mountain:
					{
						return new List<int>(){2, 3};
					}
					case BingoCondition.Hops:
					{
						return new List<int>(){10, 20, 30};
					}
					case BingoCondition.Points:
					{
						return new List<int>(){20, 30, 40};
					}
				}

				break;
			}
			case BingoDifficulty.Medium:
			{
				switch(condition)
				{
					case BingoCondition.Carrots:
					{
						return new List<int>(){50, 60, 70};
					}
					case BingoCondition.Mountain:
					{
						return new List<int>(){4, 5, 6};
					}
					case BingoCondition.Hops:
					{
						return new List<int>(){40, 50};
					}
					case BingoCondition.Points:
					{
						return new List<int>(){100, 200, 300};
					}
				}

				break;
			}
			case BingoDifficulty.Hard:
			{
				switch(condition)
				{
					case BingoCondition.Carrots:
					{
						return new List<int>(){90, 100, 110};
					}
					case BingoCondition.Mountain:
					{
						return new List<int>(){7, 8, 9};
					}
					case BingoCondition.Hops:
					{
						return new List<int>(){70, 80};
					}
					case BingoCondition.Points:
					{
						return new List<int>(){700, 800, 900};
					}
				}

				break;
			}
		}



		return new List<int>();
	}

	/// <summary>
	/// This does not get all the bunnies to buy
	/// It gets 1 tier of bunnies at a time depending on the current difficulty
	/// If that tier has no bunnies left, it will return the next tier below
	/// </summary>
	private List<BunniesManager.BunnyId> GetListOfBunniesLeftToBuy(BingoDifficulty difficulty)
	{
		// Each bunny's ownership is queried from BunniesManager, so only unowned bunnies are
		// added.
		List<BunniesManager.BunnyId> list = new List<BunniesManager.BunnyId>(7);

		switch(difficulty)
		{
			case BingoDifficulty.Easy:
			{
				foreach(BunniesManager.BunnyId bun in easyShopBunnies)
				{
					if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
					{
						list.Add(bun);
					}
				}

				return list;
			}
			case BingoDifficulty.Medium:
			{
				foreach(BunniesManager.BunnyId bun in mediumShopBunnies)
				{
					if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
					{
						list.Add(bun);
					}
				}

				if(list.Count == 0)
				{
					foreach(BunniesManager.BunnyId bun in easyShopBunnies)
					{
						if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
						{
							list.Add(bun);
						}
					}
				}

				return list;
			}
			case BingoDifficulty.Hard:
			{
				foreach(BunniesManager.BunnyId bun in hardShopBunnies)
				{
					if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
					{
						list.Add(bun);
					}
				}

				// Example: on Hard with every hard-tier bunny owned, the unowned medium-tier
				// bunnies are returned. An empty result makes every Buy tile turn into a goal.
				if(list.Count == 0)
				{
					foreach(BunniesManager.BunnyId bun in mediumShopBunnies)
					{
						if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
						{
							list.Add(bun);
						}
					}

					if(list.Count == 0)
					{
						foreach(BunniesManager.BunnyId bun in easyShopBunnies)
						{
							if(!BunniesManager.Instance.GetBunny(bun).IsOwned)
							{
								list.Add(bun);
							}
						}
					}
				}

				return list;
			}
		}

		// Reached only for a difficulty not handled above; returns the empty list.
		return list;
	}

	/// <summary>
	/// Generate conditions that aren't "Buy", which would generate a tile for a specific bunny
	/// </summary>
	private BingoCondition GetRandomNonBuyBingoCondition()
	{
		// Splits the roll into four equal bands: 0.1 gives Carrots, 0.4 Hops, 0.6 Mountain, 0.9
		// Points.
		float randomRangeGenerator = UnityEngine.Random.value;

		if(randomRangeGenerator <= 0.25f)
		{
			return BingoCondition.Carrots;
		}
		else if(randomRangeGenerator <= 0.5f)
		{
			return BingoCondition.Hops;
		}
		else if(randomRangeGenerator <= 0.75f)
		{
			return BingoCondition.Mountain;
		}

		return BingoCondition.Points;
	}
}
