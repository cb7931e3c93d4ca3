/*
 * Base type for card rewards; each reward grants its prize through Claim.
 */
using System;

[Serializable]
public abstract class BingoReward
{
	public abstract void Claim();
}
