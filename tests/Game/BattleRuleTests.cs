using System.Collections.Generic;
using MemeWar.Runtime.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>Units and bases on a bare field: 2D contacts drive the fighting.</summary>
    public class BattleRuleTests
    {
        private static Unit Spawn(TeamType team, float x, int damage, int hp, List<Vector2> hits = null)
        {
            GameObject go = new GameObject("Role") { tag = "Role" };
            go.AddComponent<Rigidbody2D>().gravityScale = 0;
            go.AddComponent<BoxCollider2D>();
            go.transform.position = new Vector3(x, 0, 0);
            Unit unit = go.AddComponent<Unit>();
            unit.Initialize(team, damage, hp, point => hits?.Add(point));
            return unit;
        }

        [Fact]
        public void EnemyUnitsTradeBlowsUntilOneFallsAndTeammatesNeverFight()
        {
            List<Vector2> hits = new List<Vector2>();
            Unit left = Spawn(TeamType.Left, -3, damage: 2, hp: 7, hits);
            Unit right = Spawn(TeamType.Right, 3, damage: 3, hp: 4, hits);
            Unit mate = Spawn(TeamType.Left, -2.5f, damage: 1, hp: 1, hits);

            // The teammate overlaps left from the start without a blow, walks into the enemy first
            // and falls; then left and right meet twice: right takes 2 + 2 and falls, left takes
            // 3 + 3 and walks on.
            Frames.Until(() => right == null, 10);

            Assert.True(mate == null);
            Assert.True(left != null);
            Assert.Equal(6, hits.Count);
            Assert.All(hits, point => Assert.InRange(point.x, -1f, 2f));
            float x = left.transform.position.x;
            Frames.Run(5);
            Assert.True(left.transform.position.x > x);
            Object.DestroyImmediate(left.gameObject);
        }

        [Fact]
        public void InitializeResetsAUnitForReuse()
        {
            Unit unit = Spawn(TeamType.Left, 0, damage: 1, hp: 1);
            Unit enemy = Spawn(TeamType.Left, -3, damage: 5, hp: 4);
            unit.Initialize(TeamType.Right, 4, 9, null);

            // Now on the right team it walks left into the left unit; its new damage ends the enemy
            // in one blow and its new hp outlasts the blow that would have ended the old one.
            Frames.Until(() => unit.transform.position.x < -4, 10);

            Assert.True(enemy == null);
            Assert.True(unit != null);
            Object.DestroyImmediate(unit.gameObject);
        }

        [Fact]
        public void ABaseBoomsOnceAndIgnoresItsOwnUnits()
        {
            GameObject baseObject = new GameObject("RightBaseCollider");
            baseObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 4);
            Base rightBase = baseObject.AddComponent<Base>();
            rightBase.Set(3, TeamType.Right);
            int attacks = 0, booms = 0;
            rightBase.onAttracked += () => attacks++;
            rightBase.onBaseBoom += () => booms++;

            Unit own = Spawn(TeamType.Right, 2, damage: 9, hp: 1);
            // Above the enemies' path, so it crosses the base without meeting them.
            own.transform.position = new Vector3(2, 1.5f, 0);
            Unit[] enemies = { Spawn(TeamType.Left, -2, 2, 1), Spawn(TeamType.Left, -4, 2, 1), Spawn(TeamType.Left, -6, 2, 1) };

            Frames.Until(() => System.Array.TrueForAll(enemies, enemy => enemy == null), 10);

            // Hits leave hp 1, -1, -3: each hit counts, the second booms, the third does not.
            Assert.Equal(3, attacks);
            Assert.Equal(1, booms);
            Assert.True(own != null);
            Object.DestroyImmediate(own.gameObject);
            Object.DestroyImmediate(baseObject);
        }
    }
}
