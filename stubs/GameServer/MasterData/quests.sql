-- Stand-in seed of the game server: quests.db (Y3/Data/MasterChapterData.cs, EpisodeData.cs, MasterStageData.cs,
-- QuestReleaseMasterData.cs, MasterStageBattleData.cs). kind is StoryConstants.StoryType (0 daily, 1 battle,
-- 2 boss, 3 scenario only); rewards name an ItemCategory. A stage opens when its release row's finish_stage_id
-- is finished; an episode or chapter when its finish_episode_id is. The client looks a release row up by the id of
-- what it opens, so each row's id is that stage's, episode's or chapter's.
CREATE TABLE chapters (id INTEGER PRIMARY KEY, image_id INTEGER, name TEXT, is_event INTEGER, event_type INTEGER,
  event_url TEXT, banner_id INTEGER, episode_navi_id TEXT, episode_dialog_id TEXT);
INSERT INTO chapters VALUES
  (1, 1, 'The Quiet Town', 0, 0, '', 0, '', ''),
  (2, 2, 'The Far Forest', 0, 0, '', 0, '', '');

CREATE TABLE chapter_release_conditions (id INTEGER PRIMARY KEY, chapter_id INTEGER, finish_episode_id INTEGER);
INSERT INTO chapter_release_conditions VALUES (1, 1, NULL), (2, 2, 2);

CREATE TABLE episodes (id INTEGER PRIMARY KEY, name TEXT, background_id INTEGER, number INTEGER, episode_navi_id INTEGER,
  navi_message TEXT, element INTEGER, start_stage_id INTEGER, googleplay_achievement_id TEXT, chapter_id INTEGER);
INSERT INTO episodes VALUES
  (1, 'First Day', 1, 1, 1, 'Something stirs near the station.', enum_of('Element', 'Red'), 1001, '', 1),
  (2, 'The Old Shrine', 2, 2, 2, 'The shrine path is not safe tonight.', enum_of('Element', 'Blue'), 1004, '', 1),
  (3, 'Into the Trees', 3, 1, 3, 'The forest hides more than birds.', enum_of('Element', 'Green'), 1006, '', 2);

CREATE TABLE episode_release_conditions (id INTEGER PRIMARY KEY, episode_id INTEGER, finish_episode_id INTEGER);
INSERT INTO episode_release_conditions VALUES (1, 1, NULL), (2, 2, 1), (3, 3, 2);

-- Rewards for finishing every score of an episode's stages at one difficulty (0 normal, 1 hard, 2 extreme: the
-- stage map's difficulty buttons), given once.
CREATE TABLE episode_difficulties (id INTEGER PRIMARY KEY, difficulty INTEGER,
  score_completed_reward_1_quantity INTEGER, score_completed_reward_1_content_id INTEGER, score_completed_reward_1_item_category_id INTEGER,
  score_completed_reward_2_quantity INTEGER, score_completed_reward_2_content_id INTEGER, score_completed_reward_2_item_category_id INTEGER,
  score_completed_reward_3_quantity INTEGER, score_completed_reward_3_content_id INTEGER, score_completed_reward_3_item_category_id INTEGER,
  episode_id INTEGER);
INSERT INTO episode_difficulties VALUES
  (1, 0, 50, 1, enum_of('ItemCategory', 'BillingPoint'), 3, 2, enum_of('ItemCategory', 'EnhancementItem'), 1, 10110, enum_of('ItemCategory', 'EvolutionItem'), 1),
  (2, 0, 50, 1, enum_of('ItemCategory', 'BillingPoint'), 3, 2, enum_of('ItemCategory', 'EnhancementItem'), 1, 10120, enum_of('ItemCategory', 'EvolutionItem'), 2),
  (3, 0, 50, 1, enum_of('ItemCategory', 'BillingPoint'), 2, 3, enum_of('ItemCategory', 'EnhancementItem'), 1, 10130, enum_of('ItemCategory', 'EvolutionItem'), 3);

-- Scores: 1 the scenario was watched, 2 the battle was won in time, 3 nobody fell. The rewards of each score come
-- once; the finished rewards with every clear. A currency's content id is 1 (0 is an empty slot to the client).
CREATE TABLE stages (id INTEGER PRIMARY KEY, number INTEGER, position TEXT, kind INTEGER, difficulty INTEGER,
  stamina_usage INTEGER, title TEXT, difficulty_rating TEXT,
  score_reward_1_content_id INTEGER, score_reward_1_item_category_id INTEGER, score_reward_1_quantity INTEGER,
  score_reward_2_content_id INTEGER, score_reward_2_item_category_id INTEGER, score_reward_2_quantity INTEGER,
  score_reward_3_content_id INTEGER, score_reward_3_item_category_id INTEGER, score_reward_3_quantity INTEGER,
  finished_reward_1_content_id INTEGER, finished_reward_1_item_category_id INTEGER, finished_reward_1_quantity INTEGER,
  finished_reward_2_content_id INTEGER, finished_reward_2_item_category_id INTEGER, finished_reward_2_quantity INTEGER,
  finished_reward_3_content_id INTEGER, finished_reward_3_item_category_id INTEGER, finished_reward_3_quantity INTEGER,
  element_1 INTEGER, element_2 INTEGER, element_3 INTEGER, battle_background TEXT, battle_bgm_normal TEXT,
  battle_bgm_chance TEXT, battle_bgm_pinch TEXT, battle_bgm_boss TEXT, scenario_id_a TEXT, scenario_id_b TEXT,
  episode_id INTEGER, chapter_id INTEGER);
INSERT INTO stages VALUES
  (1001, 1, '120,300', 3, 0, 0, 'A Letter', '', 0, enum_of('ItemCategory', 'BillingPoint'), 10, 0, 0, 0, 0, 0, 0,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 500, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', '', '', '', 'sc001_001_a', '', 1, 1),
  (1002, 2, '360,220', 1, 0, 5, 'Shadows at the Station', '1', 1, enum_of('ItemCategory', 'EnhancementItem'), 2,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 10110, enum_of('ItemCategory', 'EvolutionItem'), 1,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 800, 1, enum_of('ItemCategory', 'EnhancementItem'), 1, 0, 0, 0,
   enum_of('Element', 'Red'), 0, 0, 'battle_bg_01', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', 'sc001_002_a', '', 1, 1),
  (1003, 3, '600,320', 2, 0, 8, 'The Station Master', '2', 2, enum_of('ItemCategory', 'EnhancementItem'), 1,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 10110, enum_of('ItemCategory', 'EvolutionItem'), 2,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 1200, 10110, enum_of('ItemCategory', 'EvolutionItem'), 1, 0, 0, 0,
   enum_of('Element', 'Red'), enum_of('Element', 'Blue'), 0, 'battle_bg_01', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', '', 'sc001_003_b', 1, 1),
  (1004, 1, '150,250', 1, 0, 6, 'Stone Steps', '2', 1, enum_of('ItemCategory', 'EnhancementItem'), 2,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 1, enum_of('ItemCategory', 'StaminaItem'), 1,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 900, 0, 0, 0, 0, 0, 0,
   enum_of('Element', 'Blue'), 0, 0, 'battle_bg_02', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', '', '', 2, 1),
  (1005, 2, '420,200', 2, 0, 8, 'The Shrine Keeper', '3', 2, enum_of('ItemCategory', 'EnhancementItem'), 1,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 10110, enum_of('ItemCategory', 'EvolutionItem'), 2,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 1500, 4, enum_of('ItemCategory', 'Accessory'), 1, 0, 0, 0,
   enum_of('Element', 'Blue'), enum_of('Element', 'Yellow'), 0, 'battle_bg_02', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', 'sc001_005_a', '', 2, 1),
  (1006, 1, '200,280', 1, 0, 8, 'Whispering Path', '3', 2, enum_of('ItemCategory', 'EnhancementItem'), 1,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 10110, enum_of('ItemCategory', 'EvolutionItem'), 2,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 1500, 5, enum_of('ItemCategory', 'AdventureBook'), 1, 0, 0, 0,
   enum_of('Element', 'Green'), 0, 0, 'battle_bg_03', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', '', '', 3, 2),
  (1007, 2, '480,240', 3, 0, 0, 'A Clearing', '', 0, enum_of('ItemCategory', 'BillingPoint'), 10, 0, 0, 0, 0, 0, 0,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 500, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', '', '', '', 'sc002_007_a', '', 3, 2);

CREATE TABLE stage_release_conditions (id INTEGER PRIMARY KEY, stage_id INTEGER, finish_stage_id INTEGER);
INSERT INTO stage_release_conditions VALUES
  (1001, 1001, 0), (1002, 1002, 1001), (1003, 1003, 1002), (1004, 1004, 1003), (1005, 1005, 1004), (1006, 1006, 1005), (1007, 1007, 1006);

-- The time (seconds) a battle must be won within for the speed score.
CREATE TABLE stage_battles (id INTEGER PRIMARY KEY, stage_id INTEGER, score_speed_expedition_second INTEGER);
INSERT INTO stage_battles VALUES (1, 1002, 120), (2, 1003, 180), (3, 1004, 120), (4, 1005, 180), (5, 1006, 150);
