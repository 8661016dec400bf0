using alviRa.Unity.Modules.Input;

namespace MemeWar.Runtime.Modules.Input
{
    public class InputModule : InputModuleBase
    {
        /// <summary>
        /// Created with the module, before its Initialize binds them to the input actions asset.
        /// </summary>
        public static PlayerInputGroup player1 { get; private set; }
        public static PlayerInputGroup player2 { get; private set; }
        public static InputActionKey any { get; private set; }

        public InputModule()
        {
            player1 = CreateInputGroup<PlayerInputGroup>("Player1");
            player2 = CreateInputGroup<PlayerInputGroup>("Player2");
            any = CreateInputActionKey("Common", "Any");
        }
    }

    /// <summary> 一名玩家的三个出牌键, 对应手牌 0 到 2 </summary>
    public class PlayerInputGroup : InputGroup
    {
        public readonly InputActionKey[] cards;

        public PlayerInputGroup()
        {
            cards = new[] { CreateInputActionKey("Card1"), CreateInputActionKey("Card2"), CreateInputActionKey("Card3") };
        }
    }
}
