/*
 * Builds one hill landform from a left anchor. Generate lays down five platforms in
 * counter-clockwise order: a left wall, a rising slope, a flat peak, a falling slope and a right
 * wall. Each platform after the first starts from the upper-right corner of the one before it. A
 * carrot is planted on the peak, and the hill is then illustrated and decorated with pooled dirt
 * patches, grass and a bush. The accessors index into the platform list and return null until
 * IsGenerated. Generation always runs synchronously.
 */
using UnityEngine;

public class Hill : Landform
{
	// Constants specific to Hills
	private const float SLOPED_PLATFORMS_LENGTH = 4.2f;
	/// <summary>
	/// Both slopes use the same length with opposite angles, so the hill is symmetric about its
	/// flat peak.
	/// </summary>
	private const float SLOPED_PLATFORMS_ANGLE = 50f;
	/// <summary>
	/// The peak is laid at angle 0 with this length.
	/// </summary>
	private const float PEAK_PLATFORM_LENGTH = 6f;

	/// <summary>
	/// Only the anchor is stored here; no platforms exist until Generate runs.
	/// </summary>
	public Hill(Vector3 leftAnchor) : base(leftAnchor){}


	// Properties
	public override GameObject StartingPlatform { get { return IsGenerated ? platforms[2] : null; } }
	/// <summary>
	/// The starting, ending and peak platforms all return index 2, the third platform generated,
	/// which is the flat peak.
	/// </summary>
	public override GameObject EndingPlatform { get { return IsGenerated ? platforms[2] : null; } }
	public override GameObject PeakPlatform { get { return IsGenerated ? platforms[2] : null; } }
	public override GameObject LeftWall { get { return IsGenerated ? platforms[0] : null; } }
	/// <summary>
	/// Count - 1 gives the last platform added, which is the right wall when the list holds only
	/// the five from Generate.
	/// </summary>
	public override GameObject RightWall { get { return IsGenerated ? platforms[platforms.Count - 1] : null; } }

	// Methods
	public override void Generate(bool async)
	{
		// A request for async generation is logged and downgraded, so Illustrate below always
		// receives false.
		if (async)
		{
			Debug.Log("Async hill generation is trivial and will revert to sync.");
			async = false;
		}

		// The Hill's platforms are generated in Counter Clockwise order
		GeneratePlatform(WALL_LENGTH, WALL_ANGLE, leftAnchor, PlatformCorner.UpperRight);
		// Each later platform takes the upper-right corner of LastGeneratedPlatform together with
		// UpperLeft. Because of this chaining, the five calls must stay in this order: reordering
		// them would rebuild the chain from the wrong platform.
		GeneratePlatform(SLOPED_PLATFORMS_LENGTH, SLOPED_PLATFORMS_ANGLE, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
		GeneratePlatform(PEAK_PLATFORM_LENGTH, 0, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
		GeneratePlatform(SLOPED_PLATFORMS_LENGTH, -SLOPED_PLATFORMS_ANGLE, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
		GeneratePlatform(WALL_LENGTH, -WALL_ANGLE, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
		// This must come after all five platforms exist, since PeakPlatform reads platforms[2].
		PlantCarrot(PeakPlatform, false);


		Illustrate(async);
		// Decorations are added after Illustrate, and UntagWalls runs last.
		InsertDirtPatches();
		AddGrass();
		UntagWalls();
	}

	/// <summary>
	/// Adds 12 big and 10 small dirt patches from the pool at fixed world coordinates, all at z
	/// -10. None of the positions use leftAnchor, so moving the anchor does not move these patches.
	/// Each patch goes into bigDirtPatches or smallDirtPatches, the lists this landform keeps for
	/// its decorations.
	/// </summary>
	private void InsertDirtPatches()
	{
		// Big dirt patches
		GameObject bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		// Each block takes a fresh pooled object, sets its position and z rotation, and records
		// it. Changing one block's numbers moves only that patch.
		bigDirt.transform.position = new Vector3(17.15f, -0.94f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(8.63f, -2.53f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 180);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(8.45f, -13.97f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, -90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(8.6f, -11.47f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 180);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(8.7f, -5.64f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 180);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(17.093f, -9.05f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 0);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(17.05f, -5.6f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(11.68f, 1.6f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, -90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(14f, 1.59f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, -90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(8.5f, -19f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(17.21f, -18f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, -90);
		bigDirtPatches.Add(bigDirt);

		bigDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
		bigDirt.transform.position = new Vector3(17.08f, -13.63f, -10);
		bigDirt.transform.rotation = Quaternion.Euler(0, 0, 0);
		bigDirtPatches.Add(bigDirt);

		// Small dirt patches
		GameObject smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		// The small patches follow the same pattern. Most rotations are multiples of 90 degrees;
		// the patch at 14.68, 2.28 is rotated -57.
		smallDirt.transform.position = new Vector3(17, -17.33f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 90);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(17.1f, -14.56f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 90);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(17.03f, -0.33f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, -90);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(17.14f, -5.01f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 180);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(14.68f, 2.28f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, -57);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(10.98f, 2.28f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 180);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		// This is the lowest patch, at y -31.
		smallDirt.transform.position = new Vector3(8.57f, -31, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 0);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(8.6f, -0.6f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, -90);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(8.7f, -19.88f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 90);
		smallDirtPatches.Add(smallDirt);

		smallDirt = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
		smallDirt.transform.position = new Vector3(8.74f, -14.92f, -10);
		smallDirt.transform.rotation = Quaternion.Euler(0, 0, 0);
		smallDirtPatches.Add(smallDirt);
	}

	/// <summary>
	/// Adds four Grass1, one Grass2 and one bush, all from the pool at fixed world coordinates near
	/// y 3.2 to 3.4 and at z -5 instead of the dirt's -10. Like the dirt, they ignore leftAnchor.
	/// </summary>
	private void AddGrass()
	{
		// Grass1s
		GameObject grass1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
		grass1.transform.position = new Vector3(10.45f, 3.23f, -5);
		grass1.transform.rotation = Quaternion.Euler(0, 0, 0);
		// Each piece is recorded in its own list (grass1s, grass2s or bushes) alongside the dirt
		// lists.
		grass1s.Add(grass1);

		grass1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
		grass1.transform.position = new Vector3(13.89f, 3.23f, -5);
		grass1.transform.rotation = Quaternion.Euler(0, 0, 0);
		grass1s.Add(grass1);

		grass1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
		grass1.transform.position = new Vector3(14.19f, 3.23f, -5);
		grass1.transform.rotation = Quaternion.Euler(0, 0, 0);
		grass1s.Add(grass1);

		grass1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
		grass1.transform.position = new Vector3(15.03f, 3.23f, -5);
		grass1.transform.rotation = Quaternion.Euler(0, 0, 0);
		grass1s.Add(grass1);

		// Grass2s
		GameObject grass2 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
		grass2.transform.position = new Vector3(14.6f, 3.28f, -5);
		grass2.transform.rotation = Quaternion.Euler(0, 0, 0);
		grass2s.Add(grass2);

		// Bushes
		GameObject bush = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Bush);
		// The bush is placed between the first two Grass1 pieces on the x axis, slightly higher at
		// y 3.411.
		bush.transform.position = new Vector3(11.25f, 3.411f, -5);
		bush.transform.rotation = Quaternion.Euler(0, 0, 0);
		bushes.Add(bush);
	}
}
