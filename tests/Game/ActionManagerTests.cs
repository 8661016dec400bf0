using System.Collections.Generic;
using System.Threading.Tasks;
using MemeWar.Runtime.Battle;
using MemeWar.Runtime.Modules.Input;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Game
{
    /// <summary>One player's energy and hand, driven by frames and the slot keys Z X C.</summary>
    public class ActionManagerTests
    {
        private static readonly Key[] keys = { Key.Z, Key.X, Key.C };

        /// <summary>
        /// Start deals the first three cards, costing 2, 3 and 4. The card costing 6 is the one
        /// dealt into a slot after a play.
        /// </summary>
        private readonly List<CardConfig> cards = new List<CardConfig>
        {
            new CardConfig { cost = 2 }, new CardConfig { cost = 3 }, new CardConfig { cost = 4 }, new CardConfig { cost = 6 }
        };

        /// <summary>
        /// Each entry holds the cost of the card reported in that slot, and stays null until a card
        /// is dealt there.
        /// </summary>
        private readonly int?[] hand = new int?[3];
        private readonly bool[] available = new bool[3];
        private int energy;
        private float ratio;

        private ActionManager Create()
        {
            PlayerInputGroup input = new PlayerInputGroup();
            // The binding path is built from the key's name, so slot 0 listens to "<Keyboard>/Z".
            for (int i = 0; i < 3; i++) input.cards[i].BindingAction(new InputAction("Card", InputActionType.Button, "<Keyboard>/" + keys[i]));
            ActionManager manager = new ActionManager(cards, input);
            manager.onHandUpdated += (index, card) => hand[index] = card.cost;
            manager.onCardAvailableStateChanged += (index, state) => available[index] = state;
            manager.onEnergyUpdated += (r, e) => (ratio, energy) = (r, e);
            return manager;
        }

        /// <summary>
        /// A press followed by a release makes one full button tap.
        /// </summary>
        private static void Press(int slot)
        {
            Keyboard.current.Press(keys[slot]);
            Keyboard.current.Release(keys[slot]);
        }

        [Fact]
        public void NothingBeforeStartThenEnergyRisesToItsMaximumAndCardsTurnAvailableAsItCoversTheirCost()
        {
            ActionManager manager = Create();
            int shows = 0;
            manager.onShowCard += (index, card) => Task.FromResult(shows++);
            // A key press and 30 frames before Start change nothing: the hand stays empty and
            // energy and ratio stay zero.
            Press(0);
            Frames.Run(30);
            Assert.Equal(new int?[3], hand);
            Assert.Equal((0, 0f), (energy, ratio));

            manager.Start();
            Assert.Equal(new int?[] { 2, 3, 4 }, hand);
            Assert.Equal(new[] { false, false, false }, available);

            Frames.Run(25);
            Assert.Equal(2, energy);
            Assert.Equal(new[] { true, false, false }, available);

            // After 120 more frames, energy stops at its maximum of 10 with a ratio of 1, so every
            // card is affordable. No card was shown because no key was pressed after Start.
            Frames.Run(120);
            Assert.Equal((10, 1f), (energy, ratio));
            Assert.Equal(new[] { true, true, true }, available);
            Assert.Equal(0, shows);
        }

        [Fact]
        public void AKeyPlaysAnAffordableCardAndItsSlotIsDealtAgainOnlyAfterTheShow()
        {
            ActionManager manager = Create();
            TaskCompletionSource<bool> show = new TaskCompletionSource<bool>();
            List<(int, int)> shown = new List<(int, int)>();
            manager.onShowCard += (index, card) =>
            {
                shown.Add((index, card.cost));
                return show.Task;
            };
            manager.Start();
            Frames.Run(35);

            // With 3 energy the cost-4 card in slot 2 is refused. The first Z plays the cost-2
            // card, and the second Z finds slot 0 waiting on the show, so only one show is
            // recorded.
            Press(2);
            Press(0);
            Press(0);
            Frames.Run(10);

            // Only the card of cost 2 was affordable with 3 energy; its slot stays empty during the show.
            Assert.Equal(new List<(int, int)> { (0, 2) }, shown);
            Assert.Equal(2, energy);
            Assert.False(available[0]);
            // The slot still reports the cost 2, because no new card is reported until the show
            // ends.
            Assert.Equal(2, hand[0]);

            // Completing the show deals the cost-6 card into slot 0, which the current energy does
            // not cover yet.
            show.SetResult(true);
            Frames.Run(2);
            Assert.Equal(6, hand[0]);
            Assert.False(available[0]);
        }
    }
}
