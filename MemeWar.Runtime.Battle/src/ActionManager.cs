/*
 * Tracks one player's energy and three-card hand. Start deals every slot, binds each slot's key to
 * Play and registers Update with Updater. Update then raises energy each frame up to the cap,
 * reports it, and rechecks which slots are affordable. Play spends the cost, leaves the slot empty
 * while the show-card event is awaited, then deals again. A single dealCount shared by all slots
 * means cards come round in list order, whichever slot asks.
 */
using System.Collections.Generic;
using alviRa.Event;
using alviRa.Unity;
using MemeWar.Runtime.Modules.Input;
using UnityEngine;

namespace MemeWar.Runtime.Battle
{
    /// <summary>
    /// 一名玩家的能量与手牌: 能量随时间涨到上限, 三个牌位从共用卡牌列表依次发牌, 能量足够时牌可用, 按键出牌
    /// </summary>
    public class ActionManager
    {
        private static readonly int maxEnergy = 10;
        private static readonly float energyPerSecond = 1;
        private static readonly int handSize = 3;

        public string name;

        public Event<float, int> onEnergyUpdated = new();
        public Event<int, bool> onCardAvailableStateChanged = new();
        public Event<int, CardConfig> onHandUpdated = new();
        public AsyncEvent<int, CardConfig> onShowCard = new();

        private readonly List<CardConfig> cardConfigList;
        private readonly PlayerInputGroup input;
        private readonly CardConfig[] hand;
        private readonly bool[] available;
        private float energy;
        private int dealCount;

        public ActionManager(List<CardConfig> cardConfigList, PlayerInputGroup input)
        {
            this.cardConfigList = cardConfigList;
            this.input = input;
            hand = new CardConfig[handSize];
            available = new bool[handSize];
        }

        public void Start()
        {
            for (int index = 0; index < handSize; index++)
            {
                Deal(index);
                // A per-iteration copy is needed because the for variable is shared by all
                // iterations; capturing index would leave every key reading its final value of 3.
                int slot = index;
                input.cards[index].onDown += () => Play(slot);
            }

            Updater.AddUpdate(Update);
        }

        private void Update(float deltaTime)
        {
            // Clamped so it never passes maxEnergy; at one per second, a 0.5 s frame adds 0.5.
            energy = Mathf.Min(energy + energyPerSecond * deltaTime, maxEnergy);
            // Passes the fill fraction and the whole units, so 7.6 energy gives 0.76 and 7.
            onEnergyUpdated.Invoke(energy / maxEnergy, (int)energy);

            for (int index = 0; index < handSize; index++)
                RefreshAvailable(index);
        }

        private async void Play(int index)
        {
            // False for an empty slot, so presses during the show animation, and cards costing
            // more than whole energy, are ignored.
            if (!available[index])
                return;

            CardConfig cardConfig = hand[index];

            // 牌位在出牌动画期间为空, 动画结束后才补牌
            energy -= cardConfig.cost;
            hand[index] = null;
            RefreshAvailable(index);

            await onShowCard.Invoke(index, cardConfig);

            Deal(index);
        }

        private void Deal(int index)
        {
            // Cycles the list: with four configs the slots get 0, 1 and 2, and the next deals take
            // 3 and then 0. An empty list makes the modulo throw.
            hand[index] = cardConfigList[dealCount++ % cardConfigList.Count];
            onHandUpdated.Invoke(index, hand[index]);
            // 新牌的可用状态总要通知一次, 因为牌位上一张牌的状态仍显示着
            available[index] = hand[index].cost <= (int)energy;
            onCardAvailableStateChanged.Invoke(index, available[index]);
        }

        private void RefreshAvailable(int index)
        {
            // Energy is truncated before the comparison, so a cost-3 card stays unavailable at 2.9
            // energy.
            bool state = hand[index] != null && hand[index].cost <= (int)energy;
            if (state == available[index])
                return;

            available[index] = state;
            onCardAvailableStateChanged.Invoke(index, state);
        }
    }
}
