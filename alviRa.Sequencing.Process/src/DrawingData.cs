/*
 * Holds a step's canvas position as x and y floats.
 */
using alviRa.winML;

namespace alviRa.Sequencing.Process {
    /// <summary>
    /// 画布上的坐标。
    /// </summary>
    public class DrawingData {
        public float x, y;
    }
}
