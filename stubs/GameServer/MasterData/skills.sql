-- Stand-in seed of the game server: skills.db (Y3/Data/MasterActiveSkillData.cs, MasterPassiveSkillData.cs,
-- MasterSkillPartData.cs, MstAreaSkillData.cs, MasterActiveSkillLevelData.cs, and the zone skills).
-- part_type is Battle.BattleMain.SkillPartType, value_type SkillAttackType, buff_type BuffType,
-- buff_status BuffStatus, target_side TargetSide, area_type SkillAreaType (the skill_part rows; the area_skill rows AreaSkillInfo.AreaType).
CREATE TABLE active_skill (id INTEGER PRIMARY KEY, name TEXT, detail TEXT, cost REAL, icon_name TEXT, prefab_name TEXT,
  prefab_scall REAL, cutin_type INTEGER, prefab_move_x REAL, skill_type INTEGER, cool_time REAL,
  part_1 INTEGER, part_1_min REAL, part_1_max REAL, part_2 INTEGER, part_2_min REAL, part_2_max REAL,
  part_3 INTEGER, part_3_min REAL, part_3_max REAL, part_4 INTEGER, part_4_min REAL, part_4_max REAL,
  part_5 INTEGER, part_5_min REAL, part_5_max REAL, level_category INTEGER, se_1_name TEXT, se_2_name TEXT,
  se_3_name TEXT, se_1_delay REAL, se_2_delay REAL, se_3_delay REAL);
INSERT INTO active_skill VALUES
  (1, 'Rising Strike', 'Strikes the enemies ahead.', 10, 'skill_icon_01', 'skill_01', 1.0, 1, 0, 1, 8,
   1, 1.5, 2.5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 'system_se_001', '', '', 0, 0, 0),
  (2, 'Moon Volley', 'Shoots arrows over a wide area.', 40, 'skill_icon_02', 'skill_02', 1.0, 1, 0, 1, 10,
   2, 1.2, 2.0, 3, 0.5, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 'system_se_002', '', '', 0, 0, 0),
  (3, 'Green Breeze', 'Heals the party.', 35, 'skill_icon_03', 'skill_03', 1.0, 2, 0, 2, 12,
   4, 0.2, 0.4, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 'system_se_003', '', '', 0, 0, 0),
  -- An enemy's: its cut-in (type 3) stops the battle while it plays.
  (4, 'Stone Crush', 'Crushes the pairs nearby.', 0, 'skill_icon_01', 'skill_01', 1.0, 3, 0, 1, 0,
   1, 1.0, 1.5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 'system_se_001', '', '', 0, 0, 0);

CREATE TABLE passive_skill (id INTEGER PRIMARY KEY, name TEXT, detail TEXT, triger_type INTEGER, triger_par REAL,
  triger_value REAL, prefab_name TEXT, cutin_type INTEGER, part_1 INTEGER, part_1_min REAL, part_1_max REAL,
  part_2 INTEGER, part_2_min REAL, part_2_max REAL, part_3 INTEGER, part_3_min REAL, part_3_max REAL,
  part_4 INTEGER, part_4_min REAL, part_4_max REAL);
INSERT INTO passive_skill VALUES
  (1, 'Steady Heart', 'Raises attack a little.', 0, 0, 0, '', 0, 5, 0.05, 0.15, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (2, 'Keen Eye', 'Raises critical a little.', 0, 0, 0, '', 0, 6, 0.05, 0.15, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (3, 'Warm Smile', 'Raises hit points a little.', 0, 0, 0, '', 0, 7, 0.05, 0.15, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE skill_part (id INTEGER PRIMARY KEY, name TEXT, part_type INTEGER, attribute INTEGER, add_sp_attribute INTEGER,
  add_sp_value REAL, attack_type INTEGER, area_type INTEGER, target_side INTEGER, buff_type INTEGER,
  buff_status INTEGER, value_type INTEGER, value REAL, hit_min INTEGER, hit_max INTEGER, width REAL, height REAL,
  angle REAL, move_x REAL, bg_effect INTEGER, effect_time REAL, zoon_id INTEGER, area_id INTEGER);
INSERT INTO skill_part VALUES
  (1, 'strike', 1, 0, 0, 0, 1, 2, 2, 0, 0, 1, 1.0, 1, 1, 20.0, 1.0, 0, 0, 0, 0.5, 0, 0),
  (2, 'volley', 1, 0, 0, 0, 1, 2, 2, 0, 0, 1, 1.0, 1, 3, 6.0, 3.0, 0, 0, 0, 1.0, 0, 0),
  (3, 'push', 3, 0, 0, 0, 1, 13, 2, 0, 0, 1, 1.0, 1, 1, 6.0, 3.0, 0, 1.0, 0, 0.5, 0, 0),
  (4, 'heal', 2, 0, 0, 0, 0, 7, 1, 0, 0, 3, 1.0, 1, 1, 10.0, 10.0, 0, 0, 0, 1.0, 0, 0),
  (5, 'attack up', 4, 0, 0, 0, 0, 0, 1, 2, 1, 0, 1.0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0),
  (6, 'critical up', 4, 0, 0, 0, 0, 0, 1, 2, 4, 0, 1.0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0),
  (7, 'hit point up', 4, 0, 0, 0, 0, 0, 1, 2, 7, 0, 1.0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE area_skill (id INTEGER PRIMARY KEY, name TEXT, detail TEXT, prefab_name TEXT, area_type INTEGER, part INTEGER,
  part_min REAL, part_max REAL);
INSERT INTO area_skill VALUES
  (1, 'Left Guard', 'Guards the left lane.', 'area_01', 1, 5, 0.1, 0.2),
  (2, 'Centre Guard', 'Guards the centre lane.', 'area_02', 2, 5, 0.1, 0.2);

CREATE TABLE zoon_skill (id INTEGER PRIMARY KEY, name TEXT, prefab_name TEXT, area_type INTEGER, part INTEGER,
  part_min REAL, part_max REAL);
INSERT INTO zoon_skill VALUES
  (1, 'Slow Zone', 'zone_01', 2, 5, 0.1, 0.2);

-- How many enhancement points each skill level takes, by level category.
CREATE TABLE active_skill_levels (id INTEGER PRIMARY KEY, level_categoy INTEGER, level INTEGER, level_up_param INTEGER);
WITH RECURSIVE n(level) AS (SELECT 1 UNION ALL SELECT level + 1 FROM n WHERE level < 20)
INSERT INTO active_skill_levels SELECT level, 1, level, 10 * level FROM n;

-- The brave system's components as the battle reads them (a quest's brave_systems[]: the component's id as a
-- passive skill, at the component's level); 301's pace part makes skills come round sooner.
INSERT INTO skill_part VALUES
  (8, 'attack pace up', 4, 0, 0, 0, 0, 0, 1, 2, 6, 0, 1.0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO passive_skill VALUES
  (101, 'Vanguard Drill', 'Raises the attack of the front pair.', 0, 0, 0, '', 0, 5, 0.05, 0.95, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (201, 'Field Kitchen', 'Raises the hit points of every pair.', 0, 0, 0, '', 0, 7, 0.05, 0.95, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (301, 'Quick Reload', 'Shortens the wait between skills.', 0, 0, 0, '', 0, 8, 0.1, 1.9, 0, 0, 0, 0, 0, 0, 0, 0, 0);
