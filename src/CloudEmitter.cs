/*
 * Emits clouds from a fixed pool in round robin: each emission takes the next CloudController,
 * prepares it with a randomized vertical offset, scale and speed around the averages, and starts
 * it wafting. FixedUpdate emits whenever more time than the current randomized period has passed
 * since the last emission, and StopEmission and StartEmission gate that check.
 */
using UnityEngine;

public class CloudEmitter : MonoBehaviour
{
   #region Fields
   [Header("References")]
   public CloudController[] cloudPool;

   [Header("Parameters")]
   public float averageEmissionPeriod;
   public Vector3 averageStartPosition;
   public Vector3 averageEndPosition;
   public Vector3 averageScale;
   public float averageCloudSpeed;

   [Header("Randomness")]
   public float emissionRandomFactor;
   public float positionRandomMargin;
   public float speedRandomFactor;
   public float scaleRandomFactor;

   // Clouds come from the start; StopEmission halts them until StartEmission.
   private bool isEmitting = true;

   private float lastEmissionTime;
   private float nextEmissionPeriod;

   private int cloudPoolIndex;
   #endregion

   #region Methods
   private void Start()
   {
      lastEmissionTime = Time.time;
      // The first wait centres on 1 second rather than averageEmissionPeriod; with factor 0.5 it
      // falls between 0.5 and 1.5.
      nextEmissionPeriod = 1 + 1 * Random.Range(-emissionRandomFactor, emissionRandomFactor);
   }

   private void FixedUpdate()
   {
      if(isEmitting && Time.time - lastEmissionTime > nextEmissionPeriod)
      {
         Emit();
      }
   }

   public void Emit()
   {
      // Timing.
      lastEmissionTime = Time.time;
      // With average 10 and factor 0.2, the next period lies between 8 and 12 seconds.
      nextEmissionPeriod = averageEmissionPeriod + averageEmissionPeriod * Random.Range(-emissionRandomFactor, emissionRandomFactor);

      // Array management.
      CloudController emittedCloudController = cloudPool[cloudPoolIndex];

      // Attributes.
      Vector3 randomizedVerticalOffset = Vector3.up * Random.Range(-positionRandomMargin, positionRandomMargin);
      Vector3 randomizedStartPosition = averageStartPosition + randomizedVerticalOffset;
      // The same offset shifts start and end, so the path stays parallel to the average path.
      Vector3 randomizedEndPosition =  averageEndPosition + randomizedVerticalOffset;
      // One random factor scales all three axes alike.
      Vector3 randomizedScale = averageScale + averageScale * Random.Range(-scaleRandomFactor, scaleRandomFactor);
      float randomizedSpeed = averageCloudSpeed + averageCloudSpeed * Random.Range(-speedRandomFactor, speedRandomFactor);
      
      // A pooled cloud still wafting ignores both calls, so that emission leaves it on its old
      // path.
      emittedCloudController.Prepare(randomizedStartPosition, randomizedEndPosition, randomizedScale, randomizedSpeed);
      emittedCloudController.BeginWafting();

      // Array management.
      cloudPoolIndex = (cloudPoolIndex + 1) % cloudPool.Length;
   }

   public void StartEmission()
   {
      isEmitting = true;
   }

   public void StopEmission()
   {
      isEmitting = false;
   }
   #endregion
}
