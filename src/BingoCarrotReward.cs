/*
 * A reward that adds a fixed number of carrots to the player's total and saves player data at
 * once.
 */
using System;

[Serializable]
public class BingoCarrotReward : BingoReward
{
	private int value;

	public BingoCarrotReward(int value)
	{
		this.value = value;
	}

	public int Value
	{
		get { return this.value; }
	}

	public override void Claim()
	{
		PlayerDataManager.Instance.Carrots += this.value;
		PlayerDataManager.Instance.SaveData();
	}
}
