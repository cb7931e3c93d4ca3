/*
 * Moves one cloud in a straight line: Prepare sets its path, scale and speed and places it at the
 * start, BeginWafting switches on per-fixed-step movement, and the cloud stops itself once past
 * the end x.
 */
using UnityEngine;

public class CloudController : MonoBehaviour
{
   #region Fields
   private Vector3 startPosition;
   private Vector3 endPosition;
   private Vector3 scale;
   private float waftSpeed;
   private float debugStartTime;
   #endregion

   #region Properties
   [HideInInspector]
   public bool isWafting;

   #endregion

   #region Methods
   public void Prepare(Vector3 startPosition, Vector3 endPosition, Vector3 scale, float waftSpeed)
   {
      // A cloud already moving ignores Prepare and keeps its current path.
      if(isWafting)
         return;
      
      this.startPosition = startPosition;
      this.endPosition = endPosition;
      this.scale = scale;
      this.waftSpeed = waftSpeed;

      transform.localPosition = startPosition;
      transform.localScale = scale;
   }

   public void BeginWafting()
   {
      if(isWafting)
         return;
      
      debugStartTime = Time.time;
      isWafting = true;
   }

   public void StopWafting()
   {
      isWafting = false;
   }

   private void FixedUpdate()
   {
      if(isWafting)
      {
         Waft();
      }
   }

   public void Waft()
   {
      Vector3 direction = (endPosition - startPosition).normalized;
      // Each fixed step moves waftSpeed units along the normalized direction, in the transform's
      // local space.
      transform.Translate(waftSpeed * direction);

      // Only x is compared, so a path with direction.x of zero never stops by itself.
      if(direction.x < 0 && transform.localPosition.x < endPosition.x
         || direction.x > 0 && transform.localPosition.x > endPosition.x)
      {
         StopWafting();
      }
   }
   #endregion
}
