/*
 * Battle screen UI driven by BattleController: BattleUI holds the countdown and two CardAreas, and
 * each CardArea holds three Cards and an EnergyBar. The controller runs the countdown first and
 * only then shows the card areas. Each CardArea maps slot indices 0 to 2 to its Cards; Deal flies
 * one card to a screen point, and the next SetInfo on that slot resets it.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Tween;

namespace MemeWar.Runtime.Battle
{
    [UIPath("UI/BattleUI")]
    [UIDepth(88)]
    public class BattleUI : UIPanel
    {
        public RectTransform countdown;
        private TextMeshProUGUI countdownText;

        public CardArea cardArea1 { get; private set; }
        public CardArea cardArea2 { get; private set; }

        protected override async Task OnOpen()
        {
            countdown = GetRectTransform("Countdown");
            countdownText = GetComponent<TextMeshProUGUI>("Countdown");
            // Left empty until StartCountdown sets the first caption.
            countdownText.text = null;

            // Both card areas open hidden; ShowCardArea reveals them after the countdown.
            cardArea1 = await OpenControlAndHide<CardArea>("CardArea1");
            cardArea2 = await OpenControlAndHide<CardArea>("CardArea2");
        }

        protected override System.Collections.IEnumerator OnHide()
        {
            // The first area's hide is started without waiting and the second's is yielded, so
            // both move out together and the panel's hide ends with the second.
            cardArea1.Hide();
            yield return cardArea2.Hide();
        }

        public void ShowCardArea()
        {
            cardArea1.Show();
            cardArea2.Show();
        }

        public async Task StartCountdown()
        {
            // Three captions in turn, each scaling from 1.8 to 1, with only the second tilted by
            // 19.7 degrees; about 0.5 + 0.6 + 0.5 + 0.5 = 2.1 seconds pass before the countdown
            // object is switched off.
            countdownText.text = "准备!";
            await TweenRectTransform_Scale.DoScale2D(countdown, 1.8f, 1, 0.5f);
            countdown.rotation = Quaternion.Euler(0, 0, 19.7f);
            countdownText.text = "开始!";
            await TweenRectTransform_Scale.DoScale2D(countdown, 1.8f, 1, 0.6f);
            countdown.rotation = Quaternion.Euler(0, 0, 0);
            countdownText.text = "发牌!";
            await TweenRectTransform_Scale.DoScale2D(countdown, 1.8f, 1, 0.5f);
            await Awaitable.WaitForSecondsAsync(0.5f);
            countdown.gameObject.SetActive(false);
        }
    }

    public class Card : UIControl
    {
        private static readonly float duration = 0.4f;
        private static readonly float offset = 360;

        private Image image;
        private TextMeshProUGUI costText;
        private TextMeshProUGUI descriptionText;

        /// <summary>
        /// Resting anchored position, captured at open; Reset places the card relative to it.
        /// </summary>
        private Vector2 initialPosition;

        protected override Task OnOpen()
        {
            image = GetComponent<Image>();
            costText = GetComponent<TextMeshProUGUI>("Cost");
            descriptionText = GetComponent<TextMeshProUGUI>("Description");
            initialPosition = rectTransform.anchoredPosition;
            return base.OnOpen();
        }

        public void SetInfo(int cost, string description)
        {
            costText.text = cost.ToString();
            descriptionText.text = description;

            Reset();
        }

        public void EnterAvailableState()
        {
            image.color = Color.white;
        }

        public void ExitAvailableState()
        {
            image.color = Color.grey;
        }

        /// <summary>
        /// Restores scale 1, undoing Go's shrink, puts the card offset (360) below its resting spot
        /// and starts a Y tween over duration without awaiting it, so SetInfo returns at once.
        /// </summary>
        public void Reset()
        {
            rectTransform.localScale = new Vector3(1, 1, 1);
            rectTransform.anchoredPosition = initialPosition + new Vector2(0, -offset);
            TweenRectTransform_Move.DoMoveAnchorY(rectTransform, offset, duration);
        }

        public async Task Go(Vector2 target)
        {
            // The scale tween is not awaited; it runs alongside the move over the same duration,
            // so Go ends when the card reaches target.
            TweenRectTransform_Scale.DoScale2D(rectTransform, 0, duration);
            await TweenRectTransform_Move.DoMoveAnchor(rectTransform, rectTransform.anchoredPosition, target, duration);
        }
    }

    public class CardArea : UIControl
    {
        public EnergyBar energyBar { get; private set; }

        /// <summary>
        /// Filled by OnOpen with Card1 to Card3 in that order, so valid indices are 0 to 2; any
        /// other index makes the list indexer throw.
        /// </summary>
        private readonly System.Collections.Generic.List<Card> cardList = new();

        protected override async Task OnOpen()
        {
            cardList.Add(await OpenControl<Card>("Card1"));
            cardList.Add(await OpenControl<Card>("Card2"));
            cardList.Add(await OpenControl<Card>("Card3"));
            energyBar = await OpenControl<EnergyBar>("EnergyBar");
        }

        public void Update(int index, CardConfig cardConfig)
        {
            cardList[index].SetInfo(cardConfig.cost, cardConfig.description);
        }

        public void OnCardAvailableCallback(int index, bool state)
        {
            if (state)
                cardList[index].EnterAvailableState();
            else
                cardList[index].ExitAvailableState();
        }

        public Task Deal(Vector2 screenPoint, int index)
        {
            return cardList[index].Go(ScreenPointToRect(screenPoint));
        }

        protected override System.Collections.IEnumerator OnShow()
        {
            // The current Y is read first so the tween uses the layout's own height and a point
            // 360 below it; OnHide instead passes a fixed -360.
            var y = rectTransform.anchoredPosition.y;
            yield return TweenRectTransform_Move.DoMoveAnchorY(rectTransform, y - 360, y, 0.4f);
        }

        protected override System.Collections.IEnumerator OnHide()
        {
            yield return TweenRectTransform_Move.DoMoveAnchorY(rectTransform, -360, 0.4f);
        }
    }

    public class EnergyBar : UIControl
    {
        /// <summary>
        /// Colours for ratio 0 and ratio 1; Color.Lerp clamps the ratio, so the bar colour stays
        /// between them.
        /// </summary>
        private static readonly Color32 minColor = new(106, 80, 67, 255);
        private static readonly Color32 maxColor = new(226, 6, 1, 255);
        private Vector2 barSize;

        private Image barImage;
        private RectTransform bar;
        private TextMeshProUGUI text;

        protected override Task OnOpen()
        {
            bar = GetRectTransform("Bar");
            barImage = GetComponent<Image>("Bar");
            // Full bar size, captured once at open; Update scales from it, not from the current
            // width.
            barSize = bar.rect.size;
            text = GetComponent<TextMeshProUGUI>("Text");
            return base.OnOpen();
        }

        /// <summary>
        /// With a full width of 300, a ratio of 0.5 gives a 150-wide bar; the width uses the ratio
        /// as given, while the colour is clamped.
        /// </summary>
        public void Update(float ratio, int energy)
        {
            text.text = energy.ToString();
            barImage.color = Color.Lerp(minColor, maxColor, ratio);
            bar.sizeDelta = new Vector2(barSize.x * ratio, barSize.y);
        }
    }
}
