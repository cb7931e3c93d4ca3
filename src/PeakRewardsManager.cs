/*
 * Holds the inspector data for peak rewards: the reward bunnies, a list of mountain indices, a
 * tease bunny and the star prefab. Instance is looked up lazily by a scene object named after the
 * class and returns null when none exists.
 */
using UnityEngine;

public class PeakRewardsManager : MonoBehaviour {

    // -- INSTANCE MEMBERS -- //
    public Bunny[] rewardBunnies;
    public int[] mountainIndices;

    public Bunny teaseBunny;

    public GameObject peakRewardStarPrefab;


    // -- SINGLETON INSTANCE -- //
    private static PeakRewardsManager _instance;
    public static PeakRewardsManager Instance {
        get {
            if (_instance == null) {
                GameObject go = GameObject.Find(typeof(PeakRewardsManager).Name);
                if (go != null) {
                    _instance = go.GetComponent<PeakRewardsManager>();
                } else {
                    return null;
                }
            }

            return _instance;
        }

        private set { _instance = value; }
    }


    // -- EVENT FUNCTIONS -- //
    private void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }
}
