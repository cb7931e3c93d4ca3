using UnityEngine;
using Xunit;

/// <summary>
/// The geometry the platforms' corners rest on: Landform rotates a corner offset by the
/// platform's angle read back from its rotation, in radians through MathUtils.DEG_TO_RAD.
/// </summary>
public class MathUtilsTests
{
    [Fact]
    public void CornerOffsetsRotateByThePlatformsAngle()
    {
        // Half of a 4 x 1 platform, its upper-right corner, turned a quarter turn.
        Vector3 corner = MathUtils.RotateVectorIn2D(new Vector3(2f, 0.5f), 90f * MathUtils.DEG_TO_RAD);
        Assert.True(MathUtils.ArePointsAlmostEqual(new Vector3(-0.5f, 2f), corner));

        // A downhill platform at -30 degrees reads back as 330, which must turn the corner the same way.
        float readBack = Quaternion.Euler(0f, 0f, -30f).eulerAngles.z;
        Assert.Equal(330f, readBack, 3);
        Vector3 viaReadBack = MathUtils.RotateVectorIn2D(new Vector3(2f, 0.5f), readBack * MathUtils.DEG_TO_RAD);
        Vector3 viaAngle = MathUtils.RotateVectorIn2D(new Vector3(2f, 0.5f), -30f * MathUtils.DEG_TO_RAD);
        Assert.True(MathUtils.ArePointsAlmostEqual(viaAngle, viaReadBack));
    }

    [Fact]
    public void PointsAreAlmostEqualWithinOneHundredth()
    {
        Assert.True(MathUtils.ArePointsAlmostEqual(new Vector3(1f, 1f), new Vector3(1.009f, 1f)));
        Assert.False(MathUtils.ArePointsAlmostEqual(new Vector3(1f, 1f), new Vector3(1.011f, 1f)));

        // The squared-distance shortcut and the plain distance agree on both sides of the threshold.
        Assert.True(MathUtils.Are2DPointsAlmostEqual(new Vector2(0f, 0f), new Vector2(0.3f, 0.4f), 0.5f, true));
        Assert.True(MathUtils.Are2DPointsAlmostEqual(new Vector2(0f, 0f), new Vector2(0.3f, 0.4f), 0.5f, false));
        Assert.False(MathUtils.Are2DPointsAlmostEqual(new Vector2(0f, 0f), new Vector2(0.3f, 0.41f), 0.5f, true));
        Assert.False(MathUtils.Are2DPointsAlmostEqual(new Vector2(0f, 0f), new Vector2(0.3f, 0.41f), 0.5f, false));
    }
}
