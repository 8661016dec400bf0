/*
 * Image that steps through a sprite array on each click and reports the new index through
 * onSwitch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace alviRa.Unity.Modules.UI
{
    public class SwitchableImage : Image, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Sprite[] sprites;
        [SerializeField]
        int _index;
        public event Action<int> onSwitch;

        public int index
        {
            get => _index;
            set => SetIndex(value);
        }

        /// <summary>
        /// Clamps the index into the array and shows that sprite; for example, index 5 with three
        /// sprites becomes 2. A null or empty array only resets the index to 0.
        /// </summary>
        public void Check()
        {
            if (sprites == null || sprites.Length == 0)
            {
                _index = 0;
                return;
            }

            index = Math.Clamp(index, 0, sprites.Length - 1);
            sprite = sprites[index];
        }

        /// <summary>
        /// The value must be a valid position in sprites, since it indexes the array directly.
        /// </summary>
        void SetIndex(int index)
        {
            _index = index;
            sprite = sprites[index];
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { }
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { }
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (sprites == null) { return; }

            if (sprites.Length != 0)
            {
                // Wraps to the start: with three sprites, index 2 goes to 0. With an empty array
                // the index stays and onSwitch still fires.
                index = (index + 1) % sprites.Length;
                sprite = sprites[index];
            }

            onSwitch?.Invoke(index);
        }
    }
}
