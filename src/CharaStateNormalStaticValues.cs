/*
 * Holds public static tuning values for tilt position and angle offsets, tilt timings, a tilt
 * reset ratio threshold and two animation numbers. None of the fields is readonly, so any code can
 * change them for every reader.
 */
using UnityEngine;

public static class CharaStateNormalStaticValues
{
    public static float TiltPositionYOffset1 = 0;
    public static float TiltPositionYOffset2 = 0f;
    public static float TiltPositionXOffset1 = 0.1f;
    public static float TiltPositionXOffset2 = 0.02f;
    public static float TiltAngleZDegreeOffset1 = 1.5f;
    public static float TiltAngleZDegreeOffset2 = 0.8f;
    public static float PreTiltMoveTime = 0.5f;
    public static float RevertTiltMoveTimeSec1 = 0.32f;
    public static float RevertTiltMoveTimeSec2 = 0.15f;
    public static float TiltResetRatioThreshold = 0.05f;
    public static int DetectedVoiceAnimationNumber = 39;
    public static int DetectedNoiseAnimationNumber = 40;
}
