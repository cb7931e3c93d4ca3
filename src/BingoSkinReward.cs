/*
 * A reward that grants ownership of one bunny and flags new bunnies as available.
 * GenerateNewBingoCard counts only this kind of reward toward difficulty.
 */
using System;

[Serializable]
public class BingoSkinReward : BingoReward
{
	private BunniesManager.BunnyId skinId;

	public BingoSkinReward(BunniesManager.BunnyId skinId)
	{
		this.skinId = skinId;
	}

	public BunniesManager.BunnyId SkinId
	{
		get { return this.skinId; }
	}

	public override void Claim()
	{
		PlayerDataManager.Instance.SetBunnyOwnership(this.skinId, true);
		PlayerDataManager.Instance.NewBunniesAvailable = true;
	}
}
