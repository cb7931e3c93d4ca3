/*
 * Scrolls a row of background sprites at a constant velocity and recycles them so the row keeps
 * going as the camera moves right. Awake lays the sprites edge to edge to the right of the first
 * one, spreads their depths and records the starting height. FixedUpdate moves the layer, and
 * whenever the leftmost sprite has fallen far enough behind the camera's left edge it moves that
 * sprite past the rightmost one. indexOfLeftMostSprite walks the array as a ring, so the array
 * order must match the sprites' left-to-right order.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour {

    // -- INSTANCE MEMBERS -- //
    public SpriteRenderer[] spriteRenderers;
    public Vector3 velocity;


    private float[] spriteWidths;
    private int indexOfLeftMostSprite = 0;
    private float startingOrdinate;

    private Transform transform;
    private Transform[] spriteTransforms;


    // -- EVENT FUNCTIONS -- //
    private void Awake() {
        // -- Cache components -- //
        transform = GetComponent<Transform>();
        // Sized from spriteRenderers, which needs at least one entry because element 0 is used as
        // the anchor.
        spriteWidths = new float[spriteRenderers.Length];
        spriteTransforms = new Transform[spriteRenderers.Length];

        for (int i = 0; i < spriteRenderers.Length; i++) {
            SpriteRenderer currentSpriteRenderer = spriteRenderers[i];
            spriteWidths[i] = currentSpriteRenderer.sprite.bounds.size.x;
            spriteTransforms[i] = currentSpriteRenderer.transform;
        }


        // -- Position sprites -- //
        SpriteRenderer firstSpriteRenderer = spriteRenderers[0];
        // cumulativeDistance is the right edge of the last placed sprite, taking each position as
        // the sprite's centre.
        float firstSpriteWidth = spriteWidths[0];

        Vector3 position = firstSpriteRenderer.transform.position;
        float cumulativeDistance = position.x + firstSpriteWidth / 2;

        for (int i = 1; i < spriteRenderers.Length; i++) {
            SpriteRenderer currentSpriteRenderer = spriteRenderers[i];
            float spriteWidth = spriteWidths[i];

            Vector3 newPosition = currentSpriteRenderer.transform.position;
            // Each sprite overlaps the previous one by 0.05 units. For example, a first sprite at
            // x 0 with width 4 gives an edge of 2, so a next sprite of width 4 is centred at 2 + 2
            // - 0.05 = 3.95.
            newPosition.x = cumulativeDistance + spriteWidth / 2 - 0.05f;
            currentSpriteRenderer.transform.position = newPosition;

            cumulativeDistance += spriteWidth;
        }

        // -- Cache ordinate so that we don't go beyond the initial ordinate -- //
        startingOrdinate = transform.position.y;

        // -- Randomize depths -- //
        RandomizeDepths();
    }

    // -- Give each sprite a random position on the z axis so that they don't override each other when the camera flips -- //
    private void RandomizeDepths() {
        foreach (Transform spriteTransform in spriteTransforms) {
            Vector3 currentPosition = spriteTransform.position;
            currentPosition.z += Random.Range(-0.1f, 0.1f);
            spriteTransform.position = currentPosition;
        }
    }

    private void FixedUpdate() {
        // -- Move BG -- //
        Vector3 currentPosition = transform.position;
        currentPosition += velocity * Time.fixedDeltaTime;
        transform.position = currentPosition;



        // -- Recycle sprites -- //
        float cameraLeftBoundOrdinate = CameraController.Instance.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
        // This tests the leftmost sprite's centre plus 1.5 widths, one full width past its right
        // edge. A sprite is therefore recycled only once it is a whole width out of the camera's
        // view, whose left edge is the camera x minus orthographicSize times aspect.
        float leftMostSpriteRightBoundOrdinate = spriteTransforms[indexOfLeftMostSprite].position.x + spriteWidths[indexOfLeftMostSprite] * 1.5f;

        if (cameraLeftBoundOrdinate > leftMostSpriteRightBoundOrdinate) {
            int previousIndex = indexOfLeftMostSprite == 0 ? spriteRenderers.Length - 1 : indexOfLeftMostSprite - 1;
            // The index before the leftmost in the ring is the rightmost sprite, so this is its
            // right edge. For example, a centre of 10 and width 4 gives 12, and a recycled sprite
            // of width 4 is centred at 12 + 2 - 0.02 = 13.98.
            float newOrdinate = spriteTransforms[previousIndex].position.x + spriteWidths[previousIndex] * 0.5f;

            Vector3 leftMostTransformPosition = spriteTransforms[indexOfLeftMostSprite].position;
            leftMostTransformPosition.x = newOrdinate + spriteWidths[indexOfLeftMostSprite] * 0.5f - 0.02f;
            spriteTransforms[indexOfLeftMostSprite].position = leftMostTransformPosition;

            indexOfLeftMostSprite = indexOfLeftMostSprite == spriteRenderers.Length - 1 ? 0 : indexOfLeftMostSprite + 1;
        }
    }


    // -- INSTANCE FUNCTIONS -- //
    public void Reset() {
        // Only the height is restored; x keeps its scrolled value.
        Vector3 position = transform.position;
        position.y = startingOrdinate;
        transform.position = position;
    }
}
