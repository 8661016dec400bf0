/*
 * Drives a pooled role object. Initialize sets team, damage, hp and hit callback and starts a
 * constant velocity toward the other side. When it touches a Role-tagged object of the other team,
 * it takes that unit's damage, reports the contact point, then either returns itself to the pool
 * through ResourcesModule.Destroy or steps back. HitBase returns it to the pool directly.
 */
using System;
using MemeWar.Runtime.Modules.Resources;
using UnityEngine;

namespace MemeWar.Runtime.Battle
{
    /// <summary>
    /// 池中角色对象上的单位: 走向敌方基地, 与敌方单位接触时互相造成伤害并各自后退, 生命耗尽或撞上基地时回收
    /// </summary>
    public class Unit : MonoBehaviour
    {
        private static readonly float speed = 1.5f;
        private static readonly float knockback = 1f;

        public TeamType teamType { get; private set; }
        public int damage { get; private set; }

        private int hp;
        private Action<Vector2> onHit;
        private Rigidbody2D body;

        /// <summary>
        /// Resets every state, since the object comes back from the pool for each new role.
        /// </summary>
        public void Initialize(TeamType teamType, int damage, int hp, Action<Vector2> onHit)
        {
            this.teamType = teamType;
            this.damage = damage;
            this.hp = hp;
            this.onHit = onHit;

            body = GetComponent<Rigidbody2D>();
            // The sign comes from direction, so a Left unit moves at +1.5 on x and a Right unit at
            // -1.5.
            body.velocity = new Vector2(direction * speed, 0);
        }

        // 左方向右走, 右方向左走
        private float direction => teamType == TeamType.Left ? 1 : -1;

        public void HitBase()
        {
            ResourcesModule.Destroy(gameObject);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (!collision.gameObject.CompareTag("Role"))
                return;

            Unit enemy = collision.gameObject.GetComponent<Unit>();
            if (enemy.teamType == teamType)
                return;

            // Both units handle the same contact, so damage is mutual: a 3-damage unit with 5 hp
            // meeting a 2-damage unit with 4 hp leaves 3 and 1.
            hp -= enemy.damage;
            onHit?.Invoke(collision.GetContact(0).point);

            // Zero counts as dead, so a hit for exactly the remaining hp recycles the unit.
            if (hp <= 0)
            {
                ResourcesModule.Destroy(gameObject);
                return;
            }

            // 后退后再次走近, 下一次接触再交战
            body.position -= new Vector2(direction * knockback, 0);
        }
    }
}
