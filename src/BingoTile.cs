/*
 * Holds one bingo goal: a condition, an optional threshold and an optional bunny the run must use,
 * plus whether the goal has been met. Verify checks a finished run against the goal and latches
 * completion; equality compares the goal, not its completion.
 */
using System;

[Serializable] //Needed to save & load bingo cards
public class BingoTile
{
	private BingoCondition condition;
	private int? value;
	private BunniesManager.BunnyId? bunny;
	/// <summary>
	/// Once true it never resets, and Verify returns early for completed tiles.
	/// </summary>
	private bool isCompleted;

	public BingoTile(BunniesManager.BunnyId? bunny, BingoCondition condition, int? value)
	{
		this.bunny = bunny;
		this.condition = condition;
		this.value = value;		
	}

	public BingoCondition Condition
	{
		get { return this.condition; }
		set { this.condition = value; }
	}

	public int? Value
	{
		get { return this.value; }
		set { this.value = value; }
	}

	public BunniesManager.BunnyId? Bunny
	{
		get { return this.bunny; }
	}

	public bool IsCompleted
	{
		get { return this.isCompleted; }
	}

	/// <summary>
	/// Checks to see if the bunny passed in in combination with the value passed in fulfill the conditions of this tile
	/// </summary>
	public bool Verify(BunniesManager.BunnyId bunny, int score, int mountainReached, int numCarrots, int numHops, int numSuperHops)
	{
		if(this.isCompleted)
		{
			return false;
		}

		switch(this.condition)
		{
			case BingoCondition.Carrots:
			{
				if(this.value != null && numCarrots >= this.value)
				{
					this.isCompleted = this.bunny == null || this.bunny == bunny;
				}

				break;
			}
			case BingoCondition.Mountain:
			{
				if(this.value != null && mountainReached >= this.value)
				{
					this.isCompleted = this.bunny == null || this.bunny == bunny;
				}

				break;
			}
			case BingoCondition.Buy:
			{
				// Buy ignores the run and checks whether the tile's bunny is owned. The cast
				// throws if the tile has no bunny, so a Buy tile needs one, as GenerateTiles
				// always gives it.
				if(BunniesManager.Instance.GetBunny((BunniesManager.BunnyId)this.bunny).IsOwned)
				{
					this.isCompleted = true;
				}

				break;
			}
			case BingoCondition.Points:
			{
				if(this.value != null && score >= this.value)
				{
					this.isCompleted = this.bunny == null || this.bunny == bunny;
				}

				break;
			}
			case BingoCondition.Hops:
			{
				if(this.value != null && numHops >= this.value)
				{
					this.isCompleted = this.bunny == null || this.bunny == bunny;
				}

				break;
			}
		}

		return this.isCompleted;
	}

	/// <summary>
	/// Compares condition, threshold and bunny, ignoring completion; two nulls compare equal.
	/// </summary>
	public static bool operator ==(BingoTile firstTile, BingoTile secondTile)
	{
		if(firstTile is null || secondTile is null)
		{
			return firstTile is null && secondTile is null;
		}

		return firstTile.Condition == secondTile.Condition &&
			firstTile.Value == secondTile.Value &&
			firstTile.Bunny == secondTile.Bunny;
	}

	public static bool operator !=(BingoTile firstTile, BingoTile secondTile)
	{
		return !(firstTile == secondTile);
	}
}
