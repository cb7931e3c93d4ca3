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
        Vector3 viaReadBack = MathUtils.RotateVectorIn2D(new Vector3(2f, 0.5f), readBack * MathUtils.DEG_TO_RAD);
        Vector3 viaAngle = MathUtils.RotateVectorIn2D(new Vector3(2f, 0.5f), -30f * MathUtils.DEG_TO_RAD);
        Assert.True(MathUtils.ArePointsAlmostEqual(viaAngle, viaReadBack));
    }
}
