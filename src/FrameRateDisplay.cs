/*
 * Keeps an exponentially smoothed frame time, shows it each frame as whole frames per second, and
 * registers itself in Global so GetFPS can be read elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
public class FrameRateDisplay : MonoBehaviour
{
    public Text text_FPS;
    private float deltaTime = 0.0f;
    private float fps = 30f;
    void Awake()
    {
        Global.fpsDisplay = this;
    }
    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        var msec = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
        text_FPS.text = string.Format("{1:0.} fps", msec, fps);
    }
    public float GetFPS()
    {
        return fps;
    }
}
