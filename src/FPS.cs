/*
 * Shows a smoothed frame time and frame rate in the top-left corner, sized relative to the screen
 * height.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    float deltaTime = 0.0f;
    public int Fontsize = 2;
    public Color TextColor = Color.white;

    void Update()
    {
        // Exponential moving average: each frame moves 10% of the way toward the latest frame
        // time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 30);
        style.alignment = TextAnchor.UpperLeft;
        // With a height of 1080 and Fontsize 2, the font size is 72.
        style.fontSize = h * Fontsize / 30;
        style.normal.textColor = TextColor;
        // A smoothed 0.016 s shows as "16.0 ms (62 fps)".
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        GUI.Label(rect, string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps), style);
    }
}
