/*
 * Builds a cliff landform from four platforms anchored at leftAnchor: a left wall, a top platform,
 * a starting slope tail and a right wall hung from the tail's upper right corner. After the shapes
 * are illustrated, pooled dirt patches, grass and a bush are placed at fixed world positions and
 * recorded in the base class lists, and the walls are untagged. The platform properties read fixed
 * slots of the platforms list and return null until the landform reports it is generated.
 */
using UnityEngine;

/// <summary>
/// Generation here is always synchronous, whatever flag the caller passes.
/// </summary>
public class Cliff : Landform
{
   // Constants.
   private const float STARTING_PLATFORM_LENGTH = 4.125f; // In units.

   #region Constructors
   /// <summary>
   /// The left anchor goes straight to the base; every platform in Generate is positioned from it
   /// or from a platform built off it.
   /// </summary>
   public Cliff(Vector3 leftAnchor) : base(leftAnchor) { }
   #endregion

   #region Override Properties
   /// <summary>
   /// Starting, ending and peak all return slot 2, the starting slope tail, so one flat platform
   /// serves all three roles. The slot numbers match the labelled call order in Generate.
   /// </summary>
   public override GameObject StartingPlatform { get { return IsGenerated ? platforms[2] : null; } }
	public override GameObject EndingPlatform { get { return IsGenerated ? platforms[2] : null; } }
   public override GameObject PeakPlatform { get { return IsGenerated ? platforms[2] : null; } }
   /// <summary>
   /// The walls are slots 0 and 3, the first and last platforms generated.
   /// </summary>
   public override GameObject LeftWall { get { return IsGenerated ? platforms[0] : null; } }
   public override GameObject RightWall { get { return IsGenerated ? platforms[3] : null; } }
   #endregion

   #region Override Methods
   /// <summary>
   /// The async flag is cleared after a log message, so Illustrate below also receives false.
   /// </summary>
   public override void Generate(bool async)
   {
      if (async)
      {
         Debug.Log("Async cliff generation is trivial. Reverting to sync.");
         async = false;
      }

      // The left wall and the top platform both use leftAnchor with the UpperRight corner, and the
      // slope tail uses the same point with UpperLeft, so all three share the anchor point and
      // differ only in the corner passed.
      GeneratePlatform(WALL_LENGTH, WALL_ANGLE, leftAnchor, PlatformCorner.UpperRight); // LeftWall.
      GeneratePlatform(BUNNY_STARTING_PLATFORM_LENGTH, 0, leftAnchor, PlatformCorner.UpperRight); // TopPlatform.
      GeneratePlatform(STARTING_PLATFORM_LENGTH, 0, leftAnchor, PlatformCorner.UpperLeft); // StartingSlopeTail.
      // This call must follow the slope tail: at this moment LastGeneratedPlatform is the tail,
      // and its upper right corner becomes the right wall's anchor. The negated WALL_ANGLE tilts
      // this wall the opposite way from the left one.
      GeneratePlatform(WALL_LENGTH, -WALL_ANGLE, Landform.GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft); // RightWall.

      // Illustration runs once all four platforms exist and before any decoration is placed.
      Illustrate(async);

      // Decorations come from the pool and are kept in the base lists bigDirtPatches,
      // smallDirtPatches, grass1s, grass2s and bushes.
      InsertDirtPatches();
      AddGrass();
      // Walls are untagged only after every platform and decoration is in place.
      UntagWalls();
   }
   #endregion

   #region Helpers
   /// <summary>
   /// Places 13 big and 9 small dirt patches. Positions are absolute world coordinates, not offsets
   /// from leftAnchor, so moving leftAnchor leaves them where they are. Every patch uses z -10 and
   /// a rotation about z that is a multiple of 90 degrees.
   /// </summary>
   private void InsertDirtPatches()
   {
      // Right wall.
      GameObject dirt00 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      // A 180 degree turn about z turns the patch upside down; 90 and -90 lay it on its side.
      dirt00.transform.position = new Vector3(2.56f, -16.07f, -10);
      dirt00.transform.rotation = Quaternion.Euler(0, 0, 180);
      bigDirtPatches.Add(dirt00);

      GameObject dirt01 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt01.transform.position = new Vector3(2.55f, -13.93f, -10);
      dirt01.transform.rotation = Quaternion.Euler(0, 0, 90);
      bigDirtPatches.Add(dirt01);

      GameObject dirt02 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt02.transform.position = new Vector3(2.55f, -11.39f, -10);
      dirt02.transform.rotation = Quaternion.Euler(0, 0, 90);
      bigDirtPatches.Add(dirt02);

      GameObject dirt03 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt03.transform.position = new Vector3(2.6f, -19f, -10);
      dirt03.transform.rotation = Quaternion.Euler(0, 0, 0);
      bigDirtPatches.Add(dirt03);

      GameObject dirt04 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt04.transform.position = new Vector3(2.6f, -14f, -10);
      dirt04.transform.rotation = Quaternion.Euler(0, 0, -90);
      bigDirtPatches.Add(dirt04);

      GameObject dirt05 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt05.transform.position = new Vector3(2.46f, -6.7f, -10);
      dirt05.transform.rotation = Quaternion.Euler(0, 0, 180);
      bigDirtPatches.Add(dirt05);

      // Left wall.
      GameObject dirt06 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      // From here the big patches stay between y -1.36 and -1.81, while the right-wall group above
      // spans y -6.7 to -19.
      dirt06.transform.position = new Vector3(-20.33f, -1.36f, -10);
      dirt06.transform.rotation = Quaternion.Euler(0, 0, 90);
      bigDirtPatches.Add(dirt06);

      GameObject dirt07 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt07.transform.position = new Vector3(-25.58f, -1.43f, -10);
      dirt07.transform.rotation = Quaternion.Euler(0, 0, 0);
      bigDirtPatches.Add(dirt07);

      GameObject dirt08 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt08.transform.position = new Vector3(-2.76f, -1.36f, -10);
      dirt08.transform.rotation = Quaternion.Euler(0, 0, 180);
      bigDirtPatches.Add(dirt08);

      GameObject dirt09 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt09.transform.position = new Vector3(0.82f, -1.73f, -10);
      dirt09.transform.rotation = Quaternion.Euler(0, 0, 90);
      bigDirtPatches.Add(dirt09);

      // Top platform.
      GameObject dirt10 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt10.transform.position = new Vector3(2.55f, -1.81f, -10);
      dirt10.transform.rotation = Quaternion.Euler(0, 0, -90);
      bigDirtPatches.Add(dirt10);

      GameObject dirt11 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt11.transform.position = new Vector3(-13.1f, -1.611f, -10);
      dirt11.transform.rotation = Quaternion.Euler(0, 0, -90);
      bigDirtPatches.Add(dirt11);

      GameObject dirt12 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
      dirt12.transform.position = new Vector3(-18.2f, -1.76f, -10);
      dirt12.transform.rotation = Quaternion.Euler(0, 0, 90);
      bigDirtPatches.Add(dirt12);

      // Right wall.
      GameObject dirt13 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      // Small patches follow the same split: three on the right wall between y -5.98 and -24.08,
      // and six along the top with y between -1.03 and -1.73.
      dirt13.transform.position = new Vector3(2.64f, -5.98f, -10);
      dirt13.transform.rotation = Quaternion.Euler(0, 0, 0);
      smallDirtPatches.Add(dirt13);

      GameObject dirt14 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt14.transform.position = new Vector3(2.54f, -16.62f, -10);
      dirt14.transform.rotation = Quaternion.Euler(0, 0, 0);
      smallDirtPatches.Add(dirt14);

      GameObject dirt15 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt15.transform.position = new Vector3(2.6f, -24.08f, -10);
      dirt15.transform.rotation = Quaternion.Euler(0, 0, 90);
      smallDirtPatches.Add(dirt15);

      // Top platform.
      GameObject dirt16 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt16.transform.position = new Vector3(-10.24f, -1.73f, -10);
      dirt16.transform.rotation = Quaternion.Euler(0, 0, 0);
      smallDirtPatches.Add(dirt16);

      GameObject dirt17 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt17.transform.position = new Vector3(-5.86f, -1.57f, -10);
      dirt17.transform.rotation = Quaternion.Euler(0, 0, 0);
      smallDirtPatches.Add(dirt17);

      GameObject dirt18 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt18.transform.position = new Vector3(0.396f, -1.03f, -10);
      dirt18.transform.rotation = Quaternion.Euler(0, 0, 0);
      smallDirtPatches.Add(dirt18);

      GameObject dirt19 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt19.transform.position = new Vector3(-12.95f, -1.11f, -10);
      dirt19.transform.rotation = Quaternion.Euler(0, 0, 90);
      smallDirtPatches.Add(dirt19);

      GameObject dirt20 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt20.transform.position = new Vector3(-20.89f, -1.55f, -10);
      dirt20.transform.rotation = Quaternion.Euler(0, 0, -90);
      smallDirtPatches.Add(dirt20);

      GameObject dirt21 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
      dirt21.transform.position = new Vector3(-26.38f, -1.63f, -10);
      dirt21.transform.rotation = Quaternion.Euler(0, 0, 180);
      smallDirtPatches.Add(dirt21);
   }

   /// <summary>
   /// Places 4 Grass1, 6 Grass2 and 1 Bush from the pool. All Grass1 sit at y 0.067 and all Grass2
   /// at y 0.116, at z -10.
   /// </summary>
   private void AddGrass()
   {
      // Grass 1

      GameObject grass1__01 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
      grass1__01.transform.position = new Vector3(0.48f, 0.067f, -10);
      // Euler (0, 180, 0) turns the object half a turn about y, mirroring a flat sprite left to
      // right.
      grass1__01.transform.rotation = Quaternion.Euler(0, 180, 0);
		grass1s.Add(grass1__01);

      GameObject grass1__02 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
      grass1__02.transform.position = new Vector3(3.34f, 0.067f, -10);
      grass1__02.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass1s.Add(grass1__02);

      GameObject grass1__03 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
      grass1__03.transform.position = new Vector3(-9.820001f, 0.067f, -10);
      grass1__03.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass1s.Add(grass1__03);

      GameObject grass1__04 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
      grass1__04.transform.position = new Vector3(-8.400001f, 0.067f, -10);
      grass1__04.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass1s.Add(grass1__04);


      // Grass2

      GameObject grass2__01 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
      grass2__01.transform.position = new Vector3(2.94f, 0.116f, -10);
      grass2__01.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass2s.Add(grass2__01);

      GameObject grass2__02 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
      grass2__02.transform.position = new Vector3(0.89f, 0.116f, -10);
      grass2__02.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass2s.Add(grass2__02);

      GameObject grass2__03 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
      grass2__03.transform.position = new Vector3(0.01f, 0.116f, -10);
      // This one and grass2__06 keep rotation zero, so two of the six Grass2 face the unmirrored
      // way.
      grass2__03.transform.rotation = Quaternion.Euler(0, 0, 0);
      grass2s.Add(grass2__03);

      GameObject grass2__04 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
      grass2__04.transform.position = new Vector3(-8.8f, 0.116f, -10);
      grass2__04.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass2s.Add(grass2__04);

      GameObject grass2__05 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
      grass2__05.transform.position = new Vector3(-9.41f, 0.116f, -10);
      grass2__05.transform.rotation = Quaternion.Euler(0, 180, 0);
      grass2s.Add(grass2__05);

      GameObject grass2__06 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
      grass2__06.transform.position = new Vector3(-10.29f, 0.116f, -10);
      grass2__06.transform.rotation = Quaternion.Euler(0, 0, 0);
      grass2s.Add(grass2__06);


      // Bush

      GameObject bush__01 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Bush);
      // The bush is the only decoration at z -5 instead of -10.
      bush__01.transform.position = new Vector3(-12, 0.116f, -5);
      bush__01.transform.rotation = Quaternion.Euler(0, 0, 0);
      bushes.Add(bush__01);
   }
   #endregion
}
