/*
 * Captures the screen to a fixed file in persistent storage and passes it to the share call as a
 * PNG. Any old copy is deleted first, so the polling in delayedShare waits for the new capture
 * instead of finding a stale file. The Instance getter falls back to finding a scene object named
 * after the class.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NativeShareManager : MonoBehaviour
{
    #region Singleton
    private static NativeShareManager _instance;
    public static NativeShareManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(NativeShareManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<NativeShareManager>();
                }
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    #endregion

    #region Unity callbacks
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    #endregion

    #region Public functions
    public void TakeSnapshotAndShare()
    {
        var fileName = "FatBunny.png";
        // The share call uses this full path, while the capture is given only the file name and is
        // expected to land at this path.
        var screenShotPath = Application.persistentDataPath + "/" + fileName;

        if (File.Exists(screenShotPath))
        {
            File.Delete(screenShotPath);
        }

        ScreenCapture.CaptureScreenshot(fileName);
        StartCoroutine(delayedShare(screenShotPath));
    }

    private IEnumerator delayedShare(string screenshotPath)
    {
        {
            int tries = 100;
            // The capture is written asynchronously, so this checks every 0.05 s for up to 100
            // tries, about 5 s of scaled time.
            while (!File.Exists(screenshotPath) && tries > 0)
            {
                yield return new WaitForSeconds(0.05f);
                tries--;
            }
        }

        NativeShare.Share(string.Empty, screenshotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
    }
    #endregion
}
