/*
 * Wraps a native Android class via the adapter, binding it to the activity on construction and
 * forwarding image file paths for face detection.
 */
using UnityEngine;


public class AndroidFaceDetector : AndroidAdapter, IFaceDetector
{
    public AndroidFaceDetector()
    {
        Initialize("jp.jalratia.makessei.facedetector.FaceDetection");
        CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
    }


    public void DetectFace(string filePath)
    {
        CallMethod("DetectFace", filePath);
    }

}
