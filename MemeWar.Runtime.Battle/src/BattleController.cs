/*
 * Builds and runs one two-player battle. Launch awaits Initialize and then calls Start, because
 * Start relies on the configs, panels and managers that Initialize sets up. Initialize loads the
 * scene, opens the panels and reads the card and common configs into one resource manifest. It
 * then wires two bases, a RoleManager and one ActionManager per player input to the UI and audio.
 * A card shown by a manager is animated toward its side's spawn point, and RoleManager then
 * creates a unit there; a unit hitting the enemy Base lowers its HP, and the hit that takes it to
 * zero or below calls Win.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;
using MemeWar.Runtime.Game;
using MemeWar.Runtime.Modules.UI;
using alviRa.Unity.Serialization;
using MemeWar.Runtime.Modules.Input;
using alviRa.Unity.ResourceManagement;
using alviRa.Unity;
using alviRa.Unity.Tween;
using MemeWar.Runtime.Modules.Audio;
using MemeWar.Runtime.Modules.Resources;

namespace MemeWar.Runtime.Battle
{
    public class BattleController : Controller
    {
        /// <summary>
        /// Shared by every BattleController; LoadResources deserializes both the card configs and
        /// the common config with it.
        /// </summary>
        private static readonly Deserializer deserializer = new Deserializer();

        private TitleUI titleUI;
        private BattleUI battleUI;
        private ResultUI resultUI;

        /// <summary>
        /// Filled by LoadResources with one entry per card config asset; both ActionManagers get
        /// this same list.
        /// </summary>
        private List<CardConfig> cardConfigList;
        private ActionManager player1ActionManager;
        private ActionManager player2ActionManager;
        /// <summary>
        /// Built after LoadResources because it needs battleCommonConfig and looks up spawn points
        /// in the loaded scene.
        /// </summary>
        private RoleManager roleManager;

        /// <summary>
        /// Null until LoadResources has run; base HP and every music, sound and effect name used
        /// here come from it, so Start must not run before Initialize finishes.
        /// </summary>
        private BattleCommonConfig battleCommonConfig;

        /// <summary>
        /// Set by the first Win: units left on the field may still bring the other base down later.
        /// </summary>
        private bool battleOver;

        /// <summary>
        /// The game's start: runs after GameSystem.Initialize has opened the curtain that Start lifts.
        /// </summary>
        [RuntimeInitializeMethod(RuntimeInitializeLoadType.AfterSceneLoad, 1)]
        private static async Task Launch()
        {
            var battleController = new BattleController();
            await battleController.Initialize();
            // Start is async void, so Launch completes once the intro has begun, not when the
            // battle itself starts.
            battleController.Start();
        }

        public override async Task Initialize()
        {
            // The scene must be loaded first: Camera.main, the base colliders and RoleManager's
            // spawn points are all looked up in it.
            await SceneManager.LoadSceneAsync("BattleScene");

            CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();

            // Only the title panel is opened visible; the result and battle panels stay hidden
            // until Start and Win show them.
            titleUI = await UIModule.OpenPanel<TitleUI>();
            resultUI = await UIModule.OpenPanelAndHide<ResultUI>();
            battleUI = await UIModule.OpenPanelAndHide<BattleUI>();

            // Must finish before the base setup below, which reads baseHP and the hit sound name
            // from battleCommonConfig.
            await LoadResources();

            // Base

            Base leftBase = GameObject.Find("LeftBaseCollider").AddComponent<Base>();
            Base rightBase = GameObject.Find("RightBaseCollider").AddComponent<Base>();
            // Both bases start with the same baseHP; the team passed here is the one whose units
            // the base ignores, so only the opposing side can damage it.
            leftBase.Set(battleCommonConfig.baseHP, TeamType.Left);
            rightBase.Set(battleCommonConfig.baseHP, TeamType.Right);
            // Each enemy contact with either base plays the same sound and camera shake, even
            // after that base has blown up.
            leftBase.onAttracked += () =>
            {
                AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.buildingHitSound));
                cameraShake.Shake(0.5f);
            };
            rightBase.onAttracked += () =>
            {
                AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.buildingHitSound));
                cameraShake.Shake(0.5f);
            };
            // A falling base gives the win to the other side; Win ignores every call after the
            // first, so a second base falling later changes nothing.
            leftBase.onBaseBoom += () => Win(TeamType.Right);
            rightBase.onBaseBoom += () => Win(TeamType.Left);

            // Manager

            roleManager = new RoleManager(battleCommonConfig);

            // Both managers get the same card list; only the input source differs, which is what
            // makes them player 1 and player 2.
            player1ActionManager = new ActionManager(cardConfigList, InputModule.player1);
            player1ActionManager.name = "win";
            player2ActionManager = new ActionManager(cardConfigList, InputModule.player2);

            // UI

            player1ActionManager.onEnergyUpdated += battleUI.cardArea1.energyBar.Update;
            // Each manager drives only its own card area: player 1 the first, player 2 the second.
            player2ActionManager.onEnergyUpdated += battleUI.cardArea2.energyBar.Update;
            player1ActionManager.onCardAvailableStateChanged += battleUI.cardArea1.OnCardAvailableCallback;
            player2ActionManager.onCardAvailableStateChanged += battleUI.cardArea2.OnCardAvailableCallback;
            // A hand update refills one slot; CardArea.Update calls Card.SetInfo, whose Reset also
            // undoes the shrink left by an earlier Deal.
            player1ActionManager.onHandUpdated += battleUI.cardArea1.Update;
            player2ActionManager.onHandUpdated += battleUI.cardArea2.Update;

            // Card

            player1ActionManager.onShowCard += async (index, cardConfig) =>
            {
                // The unit is created only after the card has flown to the screen position of the
                // left spawn point; the voice line follows the creation sound by 0.3 seconds.
                await battleUI.cardArea1.Deal
                (
                    Camera.main.WorldToScreenPoint(roleManager.leftSpawn.position),
                    index
                );

                roleManager.CreateRole(TeamType.Left, cardConfig);

                AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.roleCreatedSound));

                await Awaitable.WaitForSecondsAsync(0.3f);

                // Cards without a voice skip it; LoadResources likewise registers voices only for
                // non-empty names.
                if (!string.IsNullOrEmpty(cardConfig.voiceName))
                    AudioModule.voice.Play(ResourcesModule.voice.Get(cardConfig.voiceName));
            };

            player2ActionManager.onShowCard += async (index, cardConfig) =>
            {
                // Mirror of the player 1 handler, aimed at the right spawn point and creating a
                // TeamType.Right unit.
                await battleUI.cardArea2.Deal
                (
                    Camera.main.WorldToScreenPoint(roleManager.rightSpawn.position),
                    index
                );

                roleManager.CreateRole(TeamType.Right, cardConfig);

                AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.roleCreatedSound));

                await Awaitable.WaitForSecondsAsync(0.3f);

                if (!string.IsNullOrEmpty(cardConfig.voiceName))
                    AudioModule.voice.Play(ResourcesModule.voice.Get(cardConfig.voiceName));
            };
        }

        public async void Start()
        {
            // The camera starts at y 12 for the title view; the tween after the title lowers it
            // from that same height, so there is no jump.
            Transform camera = Camera.main.gameObject.transform;
            camera.position = camera.position.SetY(12);

            // Title music starts before the logo panel and curtain, so it plays through the intro.
            AudioModule.music.PlayWithFadein(await ResourcesModule.music.Load(battleCommonConfig.music), 1);

            await UIModule.OpenPanel<LogoUI>();
            await GameSystem.ExitCurtain(1);

            await titleUI.Show();
            await InputModule.any.onDown.WaitInput();
            titleUI.Hide();

            // Lowers the camera from 12 to 1.8, writing each lerped value back into the camera's
            // y.
            await Tweener.DoLerp(12, 1.8f, 2, (value) => camera.position = camera.position.SetY(value));

            await Awaitable.WaitForSecondsAsync(0.2f);

            await battleUI.Show();

            AudioModule.music.PlayWithFadein(await ResourcesModule.music.Load(battleCommonConfig.battleMusic), 1, 1);
            AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.battleStartSFX));
            await battleUI.StartCountdown();

            // Cards appear and both managers start together, only after the countdown has
            // finished.
            battleUI.ShowCardArea();
            player1ActionManager.Start();
            player2ActionManager.Start();
        }

        private async void Win(TeamType teamType)
        {
            // Only the first base to fall decides the battle.
            if (battleOver)
                return;
            battleOver = true;
            // Input is switched off first, so no card is played once the battle is decided.
            alviRa.Unity.Runtime.GetModule<InputModule>().Disable();
            // The result is set before the battle panel hides, so the result panel already holds
            // the winner when it is shown after the victory sound.
            resultUI.SetResult(teamType);
            await battleUI.Hide();
            AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.victorySound));
            resultUI.Show();
        }

        private async Task LoadResources()
        {
            cardConfigList = new List<CardConfig>();
            var resourceManifest = new ResourceManifest();

            // Each text asset at the card config address holds one CardConfig; each card also
            // registers its voice, if it has one, and a multiton entry of 5 for its role prefab.
            var cardConfigs = await Resource.LoadAssets<TextAsset>(ResourcesModule.cardConfigAddress);

            foreach (var configText in cardConfigs)
            {
                // Configs are deserialized one at a time, so cardConfigList keeps the order in
                // which the assets were returned.
                var cardConfig = await deserializer.DeserializeAsync<CardConfig>(configText.text);
                cardConfigList.Add(cardConfig);

                if (!string.IsNullOrEmpty(cardConfig.voiceName))
                    resourceManifest.AddAssetEntry(ResourcesModule.voice / cardConfig.voiceName);

                resourceManifest.AddMultitonGameObjectEntry(ResourcesModule.role / cardConfig.prefabName, number: 5);
            }

            // The common config is read after the cards; its music, sounds and two effects, 2
            // instances each, join the same manifest.
            var commonConfigText = await Resource.LoadAsset<TextAsset>("BattleCommonConfig");
            battleCommonConfig = await deserializer.DeserializeAsync<BattleCommonConfig>(commonConfigText.text);
            resourceManifest.AddAssetEntry(ResourcesModule.music / battleCommonConfig.music);
            resourceManifest.AddAssetEntry(ResourcesModule.music / battleCommonConfig.battleMusic);
            resourceManifest.AddAssetEntry(ResourcesModule.sound / battleCommonConfig.roleCreatedSound);
            resourceManifest.AddAssetEntry(ResourcesModule.sound / battleCommonConfig.victorySound);
            resourceManifest.AddAssetEntry(ResourcesModule.sound / battleCommonConfig.roleHitSound);
            resourceManifest.AddAssetEntry(ResourcesModule.sound / battleCommonConfig.buildingHitSound);
            resourceManifest.AddAssetEntry(ResourcesModule.sound / battleCommonConfig.battleStartSFX);
            resourceManifest.AddMultitonGameObjectEntry(ResourcesModule.effect / battleCommonConfig.roleCreateEffect, 2);
            resourceManifest.AddMultitonGameObjectEntry(ResourcesModule.effect / battleCommonConfig.roleHitEffect, 2);

            // The whole manifest is loaded in one call at the end; the Get and Load calls
            // elsewhere in this file use the names registered above.
            await Resource.LoadResourceManifest(resourceManifest);
        }
    }

    /// <summary>
    /// Holds one base's HP and reacts to collisions from units of the other team; BattleController
    /// adds one to each base collider and listens to its two events.
    /// </summary>
    public class Base : MonoBehaviour
    {
        private int hp;
        private TeamType teamType;

        public event System.Action onAttracked;
        public event System.Action onBaseBoom;

        /// <summary>
        /// Must be called before any unit arrives: with hp still 0, a hit of 5 leaves -5 with 0
        /// before it, so the boom check fails and the base could never blow up.
        /// </summary>
        public void Set(int hp, TeamType teamType)
        {
            this.hp = hp;
            this.teamType = teamType;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag != "Role")
                return;

            var unit = collision.gameObject.GetComponent<Unit>();

            if (unit.teamType == teamType)
                return;

            // HP drops on every enemy contact. With hp 10 and hits of 4 it goes 6, 2, then -2,
            // which booms since the HP before was 2; a fourth hit gives -6 with -2 before, so
            // there is no second boom.
            hp -= unit.damage;

            onAttracked?.Invoke();

            // HitBase runs after onAttracked on every enemy contact, including those after the
            // base has blown up.
            unit.HitBase();

            // Health can go below zero in one hit; with baseHP 10 and a hit of 12, hp becomes -2
            // and the base still blows up. Only the hit that brings hp to zero booms the base.
            if (hp > 0 || hp + unit.damage <= 0)
                return;

            onBaseBoom?.Invoke();
        }
    }

    /// <summary>
    /// Spawns units for played cards at one spawn point per team and gives each a creation effect
    /// and hit feedback, taking names from the shared BattleCommonConfig.
    /// </summary>
    public class RoleManager
    {
        public readonly Transform leftSpawn;
        public readonly Transform rightSpawn;
        private BattleCommonConfig battleCommonConfig;

        /// <summary>
        /// Spawn points are found by name, so the battle scene must already be loaded.
        /// </summary>
        public RoleManager(BattleCommonConfig battleCommonConfig)
        {
            this.battleCommonConfig = battleCommonConfig;

            leftSpawn = GameObject.Find("SpawnPointLeft").transform;
            rightSpawn = GameObject.Find("SpawnPointRight").transform;
        }

        public void CreateRole(TeamType teamType, CardConfig cardConfig)
        {
            var go = ResourcesModule.role.Get(cardConfig.prefabName);

            var effect = ResourcesModule.effect.Get(battleCommonConfig.roleCreateEffect);

            var unit = go.TryAddComponent<Unit>();

            // A team other than Left or Right throws here, before the unit is positioned or
            // initialized.
            go.transform.position = teamType switch
            {
                TeamType.Left => leftSpawn.position,
                TeamType.Right => rightSpawn.position,
                _ => throw new System.ArgumentOutOfRangeException(nameof(teamType))
            };

            // The effect is placed after the unit has been moved, so it appears at the spawn point
            // rather than where the object was before.
            effect.transform.position = unit.transform.position;
            // Each effect is handed to ResourcesModule.Destroy after a delay of 1.
            Updater.AddDelayCall(1, () => ResourcesModule.Destroy(effect));

            // Damage and HP come from the card; the callback receives a point, places a hit effect
            // 0.8 below it and plays the hit sound.
            unit.Initialize
            (
                teamType,
                cardConfig.damage,
                cardConfig.hp,
                (point) =>
                {
                    var hitEffect = ResourcesModule.effect.Get(battleCommonConfig.roleHitEffect);
                    hitEffect.transform.position = point + new Vector2(0, -0.8f);
                    Updater.AddDelayCall(1, () => ResourcesModule.Destroy(hitEffect));

                    AudioModule.sound.Play(ResourcesModule.sound.Get(battleCommonConfig.roleHitSound));
                }
            );
        }
    }
}
