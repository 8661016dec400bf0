using alviRa.winML;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 画布状态。
    /// </summary>
    public class ViewData
    {
        public float x, y;

        public float scale = 1;


        public ViewData() { }
        /// <summary>
        /// Arguments come as scale, x, y, not in field order.
        /// </summary>
        public ViewData(float scale, float x, float y)
        {
            this.x = x;
            this.y = y;
            this.scale = scale;
        }

        public override string ToString()
        {
            return string.Format("偏移: x={0}, y={1}; 缩放: {2}", x, y, scale);
        }
    }
}
