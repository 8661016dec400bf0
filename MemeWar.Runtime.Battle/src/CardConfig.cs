namespace MemeWar.Runtime.Battle
{
    /// <summary>
    /// 一张卡牌, 由 winML 文本读入
    /// </summary>
    public class CardConfig
    {
        public string prefabName;
        // 为空则不播放语音
        public string voiceName;
        public int damage;
        public int hp;
        public int cost;
        public string description;
    }
}
