/*
 * An immutable, possibly rotated rectangle stored as center, width, height and a right-axis
 * direction. The main constructor derives the up axis and rotation angle from that direction, and
 * every other constructor forwards to it, defaulting the direction to Vector2.right. The corner
 * factories turn a corner into a center first. Corner properties and Contains all work in the
 * rectangle's own axes, so changing how upDirection or angle is derived affects every one of them.
 */
using System;
using UnityEngine;

namespace alviRa.Unity.Geometry {
    /// <summary>
    /// 视口矩形
    /// </summary>
    public readonly struct ViewRect {
        public float x { get; }
        public float y { get; }
        public float angle { get; }
        public float width { get; }
        public float height { get; }
        public float halfWidth => width * 0.5f;
        public float halfHeight => height * 0.5f;
        public Vector2 size => new(width, height);
        public Vector2 center => new(x, y);
        /// <summary>
        /// Top corners lie at minus upDirection times halfHeight, so upDirection points from the
        /// top edge toward the bottom edge; left corners lie at minus rightDirection times
        /// halfWidth.
        /// </summary>
        public Vector2 topLeftPoint => center - rightDirection * halfWidth - upDirection * halfHeight;
        public Vector2 topRightPoint => center + rightDirection * halfWidth - upDirection * halfHeight;
        public Vector2 bottomLeftPoint => center - rightDirection * halfWidth + upDirection * halfHeight;
        public Vector2 bottomRightPoint => center + rightDirection * halfWidth + upDirection * halfHeight;
        public Vector2 upDirection { get; }
        public Vector2 rightDirection { get; }
        /// <summary>
        /// Inverts the topLeftPoint formula: from the corner, half the height along upDirection
        /// plus half the width along rightDirection reaches the center. The other three factories
        /// flip the signs for their corner.
        /// </summary>
        public static ViewRect CreateByTopLeftPoint(Vector2 topLeftPoint, Vector2 size, Vector2 rightDirection) {
            return new(topLeftPoint + 0.5f * size.y * VectorUtility.VerticalDirectionRight(rightDirection) + 0.5f * size.x * rightDirection, size, rightDirection);
        }
        public static ViewRect CreateByTopRightPoint(Vector2 topRightPoint, Vector2 size, Vector2 rightDirection) {
            return new(topRightPoint + 0.5f * size.y * VectorUtility.VerticalDirectionRight(rightDirection) - 0.5f * size.x * rightDirection, size, rightDirection);
        }
        public static ViewRect CreateByBottomLeftPoint(Vector2 bottomLeftPoint, Vector2 size, Vector2 rightDirection) {
            return new(bottomLeftPoint - 0.5f * size.y * VectorUtility.VerticalDirectionRight(rightDirection) + 0.5f * size.x * rightDirection, size, rightDirection);
        }
        public static ViewRect CreateByBottomRightPoint(Vector2 bottomRightPoint, Vector2 size, Vector2 rightDirection) {
            return new(bottomRightPoint - 0.5f * size.y * VectorUtility.VerticalDirectionRight(rightDirection) - 0.5f * size.x * rightDirection, size, rightDirection);
        }
        public ViewRect(float x, float y, Vector2 size) : this(x, y, size.x, size.y, Vector2.right) { }
        public ViewRect(float x, float y, float width, float height) : this(x, y, width, height, Vector2.right) { }
        /// <summary>
        /// rightDirection is stored as given, and angle and upDirection are derived from it only
        /// here, so the three stay consistent.
        /// </summary>
        public ViewRect(float x, float y, float width, float height, Vector2 rightDirection) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.rightDirection = rightDirection;
            angle = VectorUtility.Angle(Vector2.right, rightDirection);
            upDirection = VectorUtility.VerticalDirectionRight(rightDirection);
        }
        public ViewRect(Vector2 center, Vector2 size) : this(center.x, center.y, size.x, size.y, Vector2.right) { }
        public ViewRect(Vector2 center, Vector2 size, Vector2 rightDirection) : this(center.x, center.y, size.x, size.y, rightDirection) { }
        public ViewRect(Vector2 center, float width, float height) : this(center.x, center.y, width, height, Vector2.right) { }
        public ViewRect(Vector2 center, float width, float height, Vector2 rightDirection) : this(center.x, center.y, width, height, rightDirection) { }
        /// <summary>
        /// Shifts the point so topLeftPoint is the origin, then rotates it by -angle to align it
        /// with the rectangle's axes. With angle 0, cos is 1 and sin is 0, so a 4 by 2 rectangle
        /// whose top-left is (0,0) contains (4,2) but not (4.1,0).
        /// </summary>
        public bool Contains(Vector2 point) {
            point -= topLeftPoint;
            var cosTheta = Math.CosDeg(-angle);
            var sinTheta = Math.SinDeg(-angle);
            var pointInRectX = cosTheta * point.x - sinTheta * point.y;
            // Edges count as inside, and the local y is computed only after x passes.
            if (pointInRectX < 0.0f || pointInRectX > width)
                return false;
            var pointInRectY = sinTheta * point.x + cosTheta * point.y;
            if (pointInRectY < 0.0f || pointInRectY > height)
                return false;
            return true;
        }
    }
}
