/*
 * Runs one gachapon draw. PlayGachapon resets the dispenser and ball, picks a random unowned
 * bunny, stores its id and Bunny here and starts the dispenser animation. The dispenser later
 * reads bunny to drop the ball. OnGachaponComplete reports back to the bunnies UI and triggers an
 * achievement.
 */
using UnityEngine;

public class GachaponController : MonoBehaviour
{
    // Exposed
    [Header("Gachapon References")]
    public GachaDispenserController dispenser;
    public GachaBallController ball;

    [Header("Scene References")]
    public GameObject containerUI;

    // Hidden
    [HideInInspector] public BunniesManager.BunnyId bunnyId;
    [HideInInspector] public Bunny bunny;

    // Public
    public void Reset()
    {
        dispenser.Reset();
        ball.Reset();

        bunny = null;
        // FATBUNNY is the cleared id, and bunny stays null until PlayGachapon sets it.
        bunnyId = BunniesManager.BunnyId.FATBUNNY;
    }

    void Animate()
    {
        dispenser.Animate();
    }

    public void PlayGachapon()
    {
        Reset();
        // The draw must run after Reset, because Reset overwrites both bunnyId and bunny.
        bunnyId = BunniesManager.Instance.GetRandomUnownedBunnyId(BunniesManager.BunnyId.SHADOWBUNNY);
        bunny = BunniesManager.Instance.GetBunny(bunnyId);
        Animate();
    }

    public void OnGachaponComplete()
    {
        UIManager.Instance.bunniesUI.OnGachaponComplete();
        GooglePlayGamesManager.Instance.TriggerAchievement(GooglePlayGamesManager.Achievements.Gachapon);
    }

    public void OnBlockInput()
    {
        // Block Input
        IUIController ui = containerUI.GetComponent<IUIController>();
        if (ui != null) {
            ui.DisableInput();
        }
    }
}
