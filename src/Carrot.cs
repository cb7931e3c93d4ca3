using UnityEngine;

/// <summary>
/// Abstract base for collectible carrots; Awake caches the Transform, collider and Animator, so
/// subclasses must not hide Awake without calling these lookups.
/// </summary>
[RequireComponent(typeof(Animator)), RequireComponent(typeof(CircleCollider2D))]
public abstract class Carrot : MonoBehaviour
{
   #region Fields
   [SerializeField] protected int value;
   protected Transform transform;
   protected CircleCollider2D circleCollider;
   protected Animator animator;
   #endregion

   #region Properties
   public int Value { get { return value; } }
   #endregion

   #region Methods
   private void Awake()
   {
      transform = GetComponent<Transform>();
      circleCollider = GetComponent<CircleCollider2D>();
      animator = GetComponent<Animator>();
   }

   /// <summary>
   /// Resets the carrot to be recollectible.
   /// </summary>
   public virtual void Reset()
   {
      circleCollider.enabled = true;
      animator.enabled = true;
   }

   /// <summary>
   /// Calls logic for when the carrot has been collected.
   /// </summary>
   public virtual void OnCollected()
   {
      // Disabling the collider stops a second collection until Reset re-enables it.
      circleCollider.enabled = false;
      animator.enabled = false;
   }
   #endregion
}
