/*
 * Holds figures for the main display, which stay at their defaults until UpdateInfo reads the
 * system width and height; Runtime.Initialize calls it before any module starts.
 */
using UnityEngine;

namespace alviRa.Unity
{
    public class Device
    {
        public class Display
        {
            public float aspect { get; private set; }
            public Vector2Int resolution { get; private set; }


            internal void UpdateInfo()
            {
                resolution = new Vector2Int(UnityEngine.Display.main.systemWidth, UnityEngine.Display.main.systemHeight);
                // The float cast avoids integer division: 1920 by 1080 gives about 1.778, not 1.
                aspect = (float)resolution.x / resolution.y;
            }
        }

        public Display display { get; private set; } = new Display();
    }
}
