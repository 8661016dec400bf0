/*
 * Plain data holder for battle-wide settings: an integer base HP and string resource names for
 * music, sounds and effects, with no logic of its own.
 */
namespace MemeWar.Runtime.Battle
{
    /// <summary>
    /// 战斗通用配置, 由 winML 文本读入; 音频与特效均为资源名
    /// </summary>
    public class BattleCommonConfig
    {
        public int baseHP;

        public string music;
        public string battleMusic;

        public string roleCreatedSound;
        public string victorySound;
        public string roleHitSound;
        public string buildingHitSound;
        public string battleStartSFX;

        public string roleCreateEffect;
        public string roleHitEffect;
    }
}
