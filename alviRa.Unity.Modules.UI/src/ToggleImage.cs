/*
 * Image that flips between an on sprite and an off sprite when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace alviRa.Unity.Modules.UI
{
    public class ToggleImage : Image, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Sprite onSprite;
        public Sprite offSprite;
        [SerializeField]
        bool _isOn;
        public event Action<bool> onChanged;

        public bool isOn
        {
            get => _isOn;
            set => SetOn(value);
        }

        public void UpdateSprite()
        {
            sprite = isOn ? onSprite : offSprite;
        }

        void SetOn(bool isOn)
        {
            _isOn = isOn;
            UpdateSprite();
        }

        /// <summary>
        /// Empty press and release handlers make this object the target of those events, so they
        /// are not passed up to a parent.
        /// </summary>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { }
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { }
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Only clicks raise onChanged; setting isOn from code updates the sprite without
            // raising it.
            isOn = !isOn;
            onChanged?.Invoke(isOn);
        }
    }
}
