-- Stand-in seed of the game server: event_stories.db (the special_* tables of Y3/Data: MasterEventChapterData,
-- MasterEventEpisodeData, MasterEventStageData and their conditions, difficulties and battles). The event
-- classes read their shared names (chapter_id, episode_id...) from the special_* columns; the shared columns
-- are there for the properties and stay empty. Chapter ids are shared with quests.db's: the client keeps both in
-- one table by id.
CREATE TABLE special_chapters (id INTEGER PRIMARY KEY, image_id INTEGER, name TEXT, is_event INTEGER, event_type INTEGER,
  event_url TEXT, banner_id INTEGER, episode_navi_id TEXT, episode_dialog_id TEXT);
-- 9001 is a drop event (event_type 2, StoryEventType.DropEvent: its stage map offers its episode's details).
-- 9002 is a weekday dungeon (event_type 1, StoryEventType.DailyDungeon): its stages are weekday (daily) stages
-- that take the weekday stamina.
INSERT INTO special_chapters VALUES (9001, 11, 'Lantern Festival', 1, 2, '', 101, '', ''),
  (9002, 12, 'Weekday Ruins', 1, 1, '', 102, '', '');

CREATE TABLE special_episodes (id INTEGER PRIMARY KEY, name TEXT, background_id INTEGER, number INTEGER,
  episode_navi_id INTEGER, navi_message TEXT, element INTEGER, googleplay_achievement_id TEXT,
  special_chapter_id INTEGER, chapter_id INTEGER, start_special_stage_id INTEGER, start_stage_id INTEGER);
INSERT INTO special_episodes VALUES
  (1, 'Lights on the River', 4, 1, 1, 'The lanterns drift the wrong way.', enum_of('Element', 'Yellow'), '', 9001, NULL, 5001, NULL),
  (2, 'The Ruins Gate', 5, 1, 1, 'The gate opens to the weekday stamina.', enum_of('Element', 'Violet'), '', 9002, NULL, 5101, NULL);

CREATE TABLE special_episode_conditions (id INTEGER PRIMARY KEY, special_episode_id INTEGER, episode_id INTEGER,
  finish_special_episode_id INTEGER, finish_episode_id INTEGER);
INSERT INTO special_episode_conditions VALUES (1, 1, NULL, 0, NULL), (2, 2, NULL, 0, NULL);

CREATE TABLE special_episode_difficulties (id INTEGER PRIMARY KEY, difficulty INTEGER,
  score_completed_reward_1_quantity INTEGER, score_completed_reward_1_content_id INTEGER, score_completed_reward_1_item_category_id INTEGER,
  score_completed_reward_2_quantity INTEGER, score_completed_reward_2_content_id INTEGER, score_completed_reward_2_item_category_id INTEGER,
  score_completed_reward_3_quantity INTEGER, score_completed_reward_3_content_id INTEGER, score_completed_reward_3_item_category_id INTEGER,
  special_episode_id INTEGER, episode_id INTEGER);
INSERT INTO special_episode_difficulties VALUES
  (1, 0, 30, 1, enum_of('ItemCategory', 'BillingPoint'), 1, 1, enum_of('ItemCategory', 'GachaTicket'), 1, 2, enum_of('ItemCategory', 'StaminaItem'), 1, NULL),
  (2, 0, 10, 1, enum_of('ItemCategory', 'BillingPoint'), 1, 1, enum_of('ItemCategory', 'StaminaItem'), 1, 10110, enum_of('ItemCategory', 'EvolutionItem'), 2, NULL);

CREATE TABLE special_stages (id INTEGER PRIMARY KEY, number INTEGER, position TEXT, kind INTEGER, difficulty INTEGER,
  stamina_usage INTEGER, title TEXT, difficulty_rating TEXT,
  score_reward_1_content_id INTEGER, score_reward_1_item_category_id INTEGER, score_reward_1_quantity INTEGER,
  score_reward_2_content_id INTEGER, score_reward_2_item_category_id INTEGER, score_reward_2_quantity INTEGER,
  score_reward_3_content_id INTEGER, score_reward_3_item_category_id INTEGER, score_reward_3_quantity INTEGER,
  finished_reward_1_content_id INTEGER, finished_reward_1_item_category_id INTEGER, finished_reward_1_quantity INTEGER,
  finished_reward_2_content_id INTEGER, finished_reward_2_item_category_id INTEGER, finished_reward_2_quantity INTEGER,
  finished_reward_3_content_id INTEGER, finished_reward_3_item_category_id INTEGER, finished_reward_3_quantity INTEGER,
  element_1 INTEGER, element_2 INTEGER, element_3 INTEGER, battle_background TEXT, battle_bgm_normal TEXT,
  battle_bgm_chance TEXT, battle_bgm_pinch TEXT, battle_bgm_boss TEXT, scenario_id_a TEXT, scenario_id_b TEXT,
  special_episode_id INTEGER, special_chapter_id INTEGER, episode_id INTEGER, chapter_id INTEGER);
INSERT INTO special_stages VALUES
  (5001, 1, '200,260', 100, 0, 10, 'Drifting Lights', '2', 1, enum_of('ItemCategory', 'GachaTicket'), 1,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 1, enum_of('ItemCategory', 'StaminaItem'), 1,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 1000, 1, enum_of('ItemCategory', 'FriendPoint'), 20, 0, 0, 0,
   enum_of('Element', 'Yellow'), 0, 0, 'battle_bg_04', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', 'ev001_001_a', '', 1, 9001, NULL, NULL),
  (5002, 2, '520,220', 100, 0, 12, 'The River Spirit', '3', 10110, enum_of('ItemCategory', 'EvolutionItem'), 2,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 10110, enum_of('ItemCategory', 'EvolutionItem'), 3,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 2000, 1, enum_of('ItemCategory', 'BraveCoin'), 10, 0, 0, 0,
   enum_of('Element', 'Yellow'), enum_of('Element', 'Violet'), 0, 'battle_bg_04', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', '', '', 1, 9001, NULL, NULL),
  (5101, 1, '300,260', 0, 0, 2, 'Ruins Patrol', '1', 1, enum_of('ItemCategory', 'EnhancementItem'), 1,
   0, enum_of('ItemCategory', 'BillingPoint'), 5, 10110, enum_of('ItemCategory', 'EvolutionItem'), 1,
   1, enum_of('ItemCategory', 'GameCoinPoint'), 800, 0, 0, 0, 0, 0, 0,
   enum_of('Element', 'Violet'), 0, 0, 'battle_bg_04', 'bgm_normal', 'bgm_wave3', 'bgm_wave3', 'bgm_boss', '', '', 2, 9002, NULL, NULL);

CREATE TABLE special_stage_conditions (id INTEGER PRIMARY KEY, stage_id INTEGER, finish_stage_id INTEGER,
  special_stage_id INTEGER, finish_special_stage_id INTEGER);
INSERT INTO special_stage_conditions VALUES (5001, NULL, NULL, 5001, 0), (5002, NULL, NULL, 5002, 5001), (5101, NULL, NULL, 5101, 0);

CREATE TABLE special_stage_battles (id INTEGER PRIMARY KEY, special_stage_id INTEGER, score_speed_expedition_second INTEGER);
INSERT INTO special_stage_battles VALUES (1, 5001, 150), (2, 5002, 180), (3, 5101, 120);
