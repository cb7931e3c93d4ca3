/*
 * Holding C saves a screenshot every frame under Screenshots, named by a 12-hour timestamp to the
 * second.
 */
using UnityEngine;
using System;

public class ScreenshotTaker : MonoBehaviour
{
   private void Update()
   {
      if(Input.GetKey(KeyCode.C))
         CaptureScreenshot();
   }

   private void CaptureScreenshot()
   {
      ScreenCapture.CaptureScreenshot("Screenshots/Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_hh-mm-sstt") + ".png");
   }
}
