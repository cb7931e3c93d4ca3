/*
 * Shows a screen for screenTime seconds, 3 when unset or not positive, at a 60 fps target, then
 * loads the scene named nextScreen.
 */
using UnityEngine;

public class LoadingScreenManager : MonoBehaviour 
{
    public float screenTime;
    public string nextScreen;
    float startTime;

    void Awake()
    {
        Application.targetFrameRate = 60;
        screenTime = screenTime > 0 ? screenTime : 3f;
        startTime = Time.time;
    }

	void Update () 
    {
        if (Time.time - startTime > screenTime)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(nextScreen);
        }
	}
}
