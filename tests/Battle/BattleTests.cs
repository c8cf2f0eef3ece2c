using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Battle.BattleMain;
using LitJson;
using Tests.GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Y3.Data;
using Y3.Download;
using Y3.Entities;
using Y3.Tutorial;
using Object = UnityEngine.Object;

namespace Tests.Battle
{
    /// <summary>
    /// The battle scene brought up as the game does it: the quest of stage 1002 and the master data from
    /// the server stand-in, BattleMainSceneController as the scene's root, a main camera, the frame loop.
    /// The asset bundles are not downloaded, so the controller stays loading and the test makes the
    /// pairs itself, as PlayerCreator would with the characters' art.
    /// </summary>
    public class BattleTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        readonly string dataDir = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
        Camera camera;

        public BattleTests()
        {
            Environment.SetEnvironmentVariable("UNITY_DATA_DIR", Path.Combine(folder, "client"));
            Engine.Reset();
            Engine.PlaceholderComponentAdded += Prefab;
        }

        public void Dispose()
        {
            Engine.PlaceholderComponentAdded -= Prefab;
            GameTime.IsStopped = false;
            Environment.SetEnvironmentVariable("UNITY_DATA_DIR", dataDir);
            Engine.Reset();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        // What the battle's prefabs hold beyond their components' fields: a character's search areas are
        // one set of move and attack areas for each attack range.
        static void Prefab(Component c)
        {
            if (c is PlayerCharaSearchAreaController areas)
                areas.searcheAreas = Enumerable.Range(0, 3).Select(i => new PlayerCharaSearchAreaController.PlayerCharaSearcheAreaSet
                {
                    Move = Area<PlayerCharaSearchArea>(c, "move" + i),
                    Attack = Area<PlayerCharaSearchAttackArea>(c, "attack" + i),
                }).ToList();
        }

        static T Area<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(SpriteRenderer));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        BattleMainSceneController StartBattle()
        {
            using (var server = new global::GameServer.Server(Path.Combine(folder, "server")))
            using (var client = new ServerClient(server))
            {
                server.Start();
                client.Login(new string('c', 64), true);
                client.Ok("PUT", "/my/tutorial_progress", new { progress = (int)TutorialState.StageFinished });
                long Start(long stage, long deck) => (long)client.Ok("POST", "/stages/" + stage + "/transactions",
                    new { stage_id = stage, transaction = new { id = 0, using_deck_id = deck, supporting_deck_card_id = 0 } })["transaction"]["id"];
                // Stage 1001 is scenario only; finishing it opens the battle of 1002.
                long scene = Start(1001, 0);
                client.Ok("PUT", "/stages/1001/transactions/" + scene, new { quest_id = 1001, transaction_id = scene });
                client.Ok("PUT", "/stages/1001/transactions/" + scene + "/result", new { quest_id = 1001, transaction_id = scene,
                    battle_result = new { destroyed_wave_timeline_ids = new string[0], finished_score_scenario = true, finished_score_speed = false, finished_score_no_injury = false } });
                long id = Start(1002, (long)client.Ok("GET", "/my/decks")["decks"][0]["id"]);
                var update = client.Ok("PUT", "/stages/1002/transactions/" + id, new { quest_id = 1002, transaction_id = id });
                typeof(LitJsonExtension).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                var quest = JsonMapper.ToObject<QuestTransactionUpdateEntity>(update.ToJson());
                BattlePrepareController.quest = quest;
                DataStore.TheBattleData.quest = quest.stage;
                DataStore.TheBattleData.chapter = quest.episode;
                DataStore.TheBattleData.transactionId = id;
                // The master data as the download leaves it.
                Directory.CreateDirectory(Path.GetDirectoryName(DownloadManager.ToMasterDBPath("x")));
                foreach (var file in server.Master.Files) File.WriteAllBytes(DownloadManager.ToMasterDBPath(file.Key) + ".compress", file.Value);
                MasterDataStore.Init(true);
            }

            camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 20;
            camera.transform.position = new Vector3(1, 0, -10);
            Object.DontDestroyOnLoad(camera.gameObject);
            Object.DontDestroyOnLoad(new GameObject("EventSystem").AddComponent<EventSystem>().gameObject);
            // What the scene holds beyond its placeholders: the background's sprite, which the stage's
            // replaces, and the three ability areas as children of their controller.
            Engine.AddScene("BattleMainScene", 1, new SceneObject(typeof(BattleMainSceneController)) { Setup = c =>
            {
                var root = (BattleMainSceneController)c;
                root.fieldManager.BGAnimator.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Textures/BattleTemp/bg/btl_bg_00");
                foreach (var area in root.battleAbilityAreaCtr.GetComponentsInChildren<BattleAbilityArea>(true)) area.transform.SetParent(root.battleAbilityAreaCtr.transform);
            } });
            SceneManager.LoadScene("BattleMainScene");
            Engine.Frame();
            Engine.Frame();
            return BattleMainSceneController.GameController;
        }

        /// <summary>A pair on a cell as PlayerPair.OnInstantiate sets it up, with one character.</summary>
        static PlayerPair Pair(int pairId, int x, int y)
        {
            var pair = ((GameObject)Object.Instantiate(ResourceController.ResourcesLoad("Prefabs/Battle/BattleMain/PlayerPair"),
                BattleGridManager.Instance.GetPosition(x, y), Quaternion.identity)).GetComponent<PlayerPair>();
            pair.PairId = pairId;
            pair.friendType = FriendType.OWNER;
            pair.HomePosition = pair.Position;
            pair.currentGameX = x;
            pair.currentGameY = y;
            BattleGridManager.Instance.SetPositionSetPairExist(pairId, x, y);
            PlayerManager.Instance.AddPair(pair);
            var chara = ((GameObject)Object.Instantiate(ResourceController.ResourcesLoad("Prefabs/Battle/BattleMain/PlayerChara"))).GetComponent<PlayerChara>();
            chara.maxHp = 1000;
            chara.attack = 100;
            chara.attackPace = 1;
            chara.moveSpeed = 6;
            chara.attackType = AttackType.SHORT;
            PlayerManager.Instance.AddChara(chara);
            pair.CharaFront = chara;
            pair.CurrentHp = pair.MaxHp;
            chara.ChangeSercheArea();
            pair.MoveSearcheArea.Init(pair);
            pair.MoveSearcheAreaFront.Init(pair);
            return pair;
        }

        // The screen point the main camera shows at a world point.
        Vector2 Screen(Vector2 world)
        {
            float halfH = camera.orthographicSize, halfW = halfH * camera.aspect;
            var d = world - (Vector2)camera.transform.position;
            return new Vector2((d.x / halfW + 1) / 2 * UnityEngine.Screen.width, (d.y / halfH + 1) / 2 * UnityEngine.Screen.height);
        }

        static Vector2 Cell(int x, int y) => BattleGridManager.Instance.GetPosition(x, y);

        [Fact]
        public void ThePartsAnSTItemClearsAreTheTimedAilmentsAndAttackDowns()
        {
            var status = new GameObject("pair").AddComponent<StatusManager>();
            static SkillPartInfo Part(BuffType type, int buff, float value) =>
                new SkillPartInfo(new MasterSkillPartData { buff_type = (int)type, buff_status = buff, value = value, effect_time = 5 }, 1);
            var poison = Part(BuffType.AilmentBuff, (int)AilmentType.POISON, 0);
            var down = Part(BuffType.AddBuff, (int)BuffStatus.Attack, -10);
            var up = Part(BuffType.AddBuff, (int)BuffStatus.Attack, 10);
            foreach (var part in new[] { poison, down, up }) status.AddBuffPart(part);
            Assert.Equal(new[] { poison, down }, status.GetDeBuffStatusist());
        }

        [Fact]
        public void TheControllerAndAPairMoveThroughTheirStatesOnUpdateAndOnMessages()
        {
            var game = StartBattle();
            Assert.IsType<GameControllerInitializeState>(game.Fsm.CurrentState);
            var pair = Pair(1, 8, 0);
            Assert.IsType<PlayerPairStayState>(pair.Fsm.CurrentState);

            // Walking in, the pair refuses a move command: the dispatcher keeps it and hands it over
            // again each frame (through the controller's global state) until the pair stands.
            pair.HomePosition = Cell(7, 0);
            pair.Fsm.ChangeState(new PlayerPairReadyState());
            BattleGridManager.Instance.ReSerche(pair.PairId, 4, 0);
            Assert.IsType<PlayerPairReadyState>(pair.Fsm.CurrentState);
            Assert.True(Engine.RunUntil(() => pair.Fsm.CurrentState is PlayerPairCommandMoveState, 5));
            Assert.Equal((4, 0), (pair.targetGameX, pair.targetGameY));

            // While battle time is stopped no state runs, the global one that keeps the time included.
            GameTime.IsStopped = true;
            var (at, time) = (pair.Position, GameTime.BattleTime);
            Engine.Run(0.2f);
            Assert.Equal((at, time), (pair.Position, GameTime.BattleTime));
            GameTime.IsStopped = false;

            Assert.True(Engine.RunUntil(() => pair.Fsm.CurrentState is PlayerPairStayState, 5));
            Assert.Equal(pair.PairId, BattleGridManager.Instance.GetPositionSet(4, 0).ExistPairId);
            // The controller leaves its set-up for the loading on update, two seconds in.
            Assert.True(Engine.RunUntil(() => game.Fsm.CurrentState is GameControllerResourceLoadState, 5));
            Assert.True(GameTime.BattleTime > 2f);
        }

        [Fact]
        public void APairPressedDraggedAndLetGoOnACellIsCommandedThere()
        {
            StartBattle();
            var pair = Pair(0, 8, 1);
            var other = Pair(1, 6, 1);
            var finger = Screen(pair.CharaFront.Position + Vector2.up * 0.5f);

            // Pressing the field away from the characters selects nothing.
            Engine.SetPointer(Screen(Cell(4, 0)), true);
            Engine.Frame();
            Engine.SetPointer(Screen(Cell(4, 0)), false);
            Engine.Frame();
            Assert.False(pair.isTouching || other.isTouching);

            Engine.SetPointer(finger, true);
            Engine.Frame();
            Assert.True(pair.isTouching);
            Assert.False(other.isTouching);
            Assert.Equal((-1, -1), (pair.touchTargetGameX, pair.touchTargetGameY));
            // Dragged past the last column the pair can stand in, the target stops at column 9.
            Engine.SetPointer(Screen(Cell(11, 2)), true);
            Engine.Frame();
            Assert.Equal((9, 2), (pair.touchTargetGameX, pair.touchTargetGameY));
            // Let go on another pair's cell: no move.
            Engine.SetPointer(Screen(Cell(6, 1)), true);
            Engine.Frame();
            Engine.SetPointer(Screen(Cell(6, 1)), false);
            Engine.Frame();
            Assert.False(pair.isTouching);
            Assert.IsType<PlayerPairStayState>(pair.Fsm.CurrentState);

            Engine.SetPointer(finger, true);
            Engine.Frame();
            Engine.SetPointer(Screen(Cell(5, 2)), true);
            Engine.Frame();
            Assert.Equal((5, 2), (pair.touchTargetGameX, pair.touchTargetGameY));
            Engine.SetPointer(Screen(Cell(5, 2)), false);
            Engine.Frame();
            Assert.False(pair.isTouching);
            Assert.Equal((-1, -1), (pair.touchTargetGameX, pair.touchTargetGameY));
            Assert.IsType<PlayerPairCommandMoveState>(pair.Fsm.CurrentState);
            Assert.Contains(pair.PairId, BattleGridManager.Instance.GetPositionSet(5, 2).MoveTargetPairId);
            Assert.True(Engine.RunUntil(() => pair.Fsm.CurrentState is PlayerPairStayState, 5));
            Assert.Equal(pair.PairId, BattleGridManager.Instance.GetPositionSet(5, 2).ExistPairId);
        }

        [Fact]
        public void DamageFollowsTheAttributesAndAnAttackAreaItsRange()
        {
            int Damage(int attack, AttributeType attacker, AttributeType defender) =>
                (int)(attack * BattleUtil.GetDamageRate(BattleUtil.GetAttackCompatibility(defender, attacker)));
            // Red, blue and green beat each other in a ring; yellow and purple beat each other and
            // are weak against their own kind; no attribute is neutral.
            Assert.Equal(300, Damage(200, AttributeType.RED, AttributeType.GREEN));
            Assert.Equal(150, Damage(200, AttributeType.GREEN, AttributeType.RED));
            Assert.Equal(300, Damage(200, AttributeType.BLUE, AttributeType.RED));
            Assert.Equal(200, Damage(200, AttributeType.RED, AttributeType.YELLOW));
            Assert.Equal(300, Damage(200, AttributeType.PURPLE, AttributeType.YELLOW));
            Assert.Equal(75, Damage(100, AttributeType.PURPLE, AttributeType.PURPLE));
            Assert.Equal(100, Damage(100, AttributeType.NONE, AttributeType.GREEN));

            // An area attack reaches a circle of its radius; a single one a band two units high.
            var chara = new GameObject("chara");
            Assert.Equal(new Vector3(3, 3, 0), BattleUtil.CreateAttackAreaView(1.5f, true, chara).transform.localScale);
            Assert.Equal(new Vector3(5, 2, 0), BattleUtil.CreateAttackAreaView(2.5f, false, chara).transform.localScale);
        }
    }
}
