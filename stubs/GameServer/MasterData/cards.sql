-- Stand-in seed of the game server: cards.db (Y3/Data/_app_data_.cs: MasterCardData, MasterCardLevelData,
-- MasterEvolutionRecipe). A card id ends in its evolution stage (MasterCardData.GetFinalEvolutionId);
-- rarity is CardRarity, element Element, attack_type Range: enum_of gives the client enums' numbers.
CREATE TABLE cards (id INTEGER PRIMARY KEY, image_id INTEGER, base_card_id INTEGER, character_id INTEGER, name TEXT,
  nickname TEXT, leader_skill_id INTEGER, active_skill_id INTEGER, support_skill_id INTEGER, attack_type INTEGER,
  level_category INTEGER, growth_kind INTEGER, min_level INTEGER, max_level INTEGER, element INTEGER, cost INTEGER,
  support_point INTEGER, rarity INTEGER, min_hit_point INTEGER, max_hit_point INTEGER, min_attack INTEGER,
  max_attack INTEGER, min_evasion INTEGER, max_evasion INTEGER, min_critical INTEGER, max_critical INTEGER,
  min_agility INTEGER, max_agility INTEGER, min_dexterity INTEGER, max_dexterity INTEGER, min_weight INTEGER,
  max_weight INTEGER, evolution_recipe_id INTEGER, evolution_card_id INTEGER, evolution_level INTEGER,
  evolution_reward_accessory_1_id INTEGER, evolution_reward_accessory_2_id INTEGER,
  evolution_reward_accessory_3_id INTEGER, evolution_reward_accessory_4_id INTEGER,
  evolution_reward_brave_coin INTEGER, potential_hit_point_argument REAL, potential_attack_argument REAL,
  level_max_hit_point_bonus INTEGER, level_max_attack_bonus INTEGER, get_voice TEXT, home_voice_01 TEXT,
  home_voice_02 TEXT, home_voice_03 TEXT, active_skill_voice_id TEXT, extra_image_potential INTEGER,
  potential_gift_id INTEGER, potential_gift_text TEXT, potential_gift_border INTEGER);

INSERT INTO cards (id, image_id, base_card_id, character_id, name, nickname, leader_skill_id, active_skill_id,
  support_skill_id, attack_type, level_category, growth_kind, min_level, max_level, element, cost, support_point,
  rarity, min_hit_point, max_hit_point, min_attack, max_attack, min_evasion, max_evasion, min_critical, max_critical,
  min_agility, max_agility, min_dexterity, max_dexterity, min_weight, max_weight, evolution_recipe_id,
  evolution_card_id, evolution_level, evolution_reward_accessory_1_id, evolution_reward_accessory_2_id,
  evolution_reward_accessory_3_id, evolution_reward_accessory_4_id, evolution_reward_brave_coin,
  potential_hit_point_argument, potential_attack_argument, level_max_hit_point_bonus, level_max_attack_bonus,
  get_voice, home_voice_01, home_voice_02, home_voice_03, active_skill_voice_id, extra_image_potential,
  potential_gift_id, potential_gift_text, potential_gift_border) VALUES
  (10011, 10011, 10011, 1, 'Aki Hoshino', 'Morning Star', 1, 1, 1, enum_of('Range', 'Near'), 1, 3, 1, 30, enum_of('Element', 'Red'), 8, 10,
   enum_of('CardRarity', 'R'), 900, 2400, 300, 800, 10, 30, 10, 40, 40, 70, 10, 30, 50, 80, 1, 10012, 1, 1, 0,
   0, 0, 50, 0.5, 0.5, 100, 40, 'c01_get', 'c01_home_1', 'c01_home_2', '', 'c01_skill', 0, 0, '', 0),
  (10012, 10012, 10011, 1, 'Aki Hoshino', 'Bright Star', 1, 1, 1, enum_of('Range', 'Near'), 1, 3, 1, 40, enum_of('Element', 'Red'), 9, 12,
   enum_of('CardRarity', 'R'), 1100, 3000, 380, 1000, 12, 36, 12, 48, 45, 78, 12, 36, 55, 88, 0, 0, 2, 0, 0,
   0, 0, 0, 0.5, 0.5, 150, 60, 'c01_get', 'c01_home_1', 'c01_home_2', 'c01_home_3', 'c01_skill', 0, 0, '', 0),
  (10021, 10021, 10021, 2, 'Mira Kato', 'Quiet Bow', 2, 2, 2, enum_of('Range', 'Far'), 1, 2, 1, 40, enum_of('Element', 'Blue'), 10, 12,
   enum_of('CardRarity', 'SR'), 800, 2600, 400, 1100, 20, 50, 20, 60, 50, 85, 20, 50, 30, 60, 2, 10022, 1, 2, 0,
   0, 0, 80, 0.5, 0.5, 120, 60, 'c02_get', 'c02_home_1', 'c02_home_2', '', 'c02_skill', 0, 0, '', 0),
  (10022, 10022, 10021, 2, 'Mira Kato', 'Far Sight', 2, 2, 2, enum_of('Range', 'Far'), 1, 2, 1, 50, enum_of('Element', 'Blue'), 11, 14,
   enum_of('CardRarity', 'SR'), 950, 3100, 480, 1300, 22, 55, 22, 66, 55, 92, 22, 55, 32, 64, 3, 10023, 2, 2, 0,
   0, 0, 120, 0.5, 0.5, 150, 80, 'c02_get', 'c02_home_1', 'c02_home_2', '', 'c02_skill', 0, 0, '', 0),
  (10023, 10023, 10021, 2, 'Mira Kato', 'Moon Arrow', 2, 2, 2, enum_of('Range', 'Far'), 1, 2, 1, 60, enum_of('Element', 'Blue'), 12, 16,
   enum_of('CardRarity', 'SR'), 1100, 3600, 560, 1500, 25, 60, 25, 72, 60, 99, 25, 60, 35, 70, 0, 0, 3, 0, 0,
   0, 0, 0, 0.5, 0.5, 200, 100, 'c02_get', 'c02_home_1', 'c02_home_2', 'c02_home_3', 'c02_skill', 0, 0, '', 0),
  (10031, 10031, 10031, 3, 'Rin Tanaka', '', 3, 3, 3, enum_of('Range', 'Middle'), 1, 4, 1, 20, enum_of('Element', 'Green'), 5, 8,
   enum_of('CardRarity', 'R'), 700, 1600, 250, 600, 5, 20, 5, 25, 30, 55, 5, 20, 60, 90, 0, 0, 1, 0, 0,
   0, 0, 0, 0.4, 0.4, 60, 20, 'c03_get', 'c03_home_1', '', '', 'c03_skill', 0, 0, '', 0),
  (10041, 10041, 10041, 4, 'Sora Ito', 'Storm Blade', 1, 1, 1, enum_of('Range', 'Near'), 1, 5, 1, 50, enum_of('Element', 'Yellow'), 14, 18,
   enum_of('CardRarity', 'SSR'), 1200, 4000, 600, 1700, 30, 70, 30, 80, 60, 95, 30, 70, 50, 85, 4, 10042, 1, 3, 0,
   0, 0, 150, 0.6, 0.6, 250, 120, 'c04_get', 'c04_home_1', 'c04_home_2', 'c04_home_3', 'c04_skill', 0, 0, '', 0),
  (10042, 10042, 10041, 4, 'Sora Ito', 'Storm Crown', 1, 1, 1, enum_of('Range', 'Near'), 1, 5, 1, 60, enum_of('Element', 'Yellow'), 15, 20,
   enum_of('CardRarity', 'SSR'), 1400, 4600, 700, 1950, 32, 75, 32, 85, 65, 99, 32, 75, 52, 88, 0, 0, 2, 0, 0,
   0, 0, 0, 0.6, 0.6, 300, 150, 'c04_get', 'c04_home_1', 'c04_home_2', 'c04_home_3', 'c04_skill', 0, 0, '', 0),
  (10051, 10051, 10051, 5, 'Yui Mori', 'Green Leaf', 2, 3, 3, enum_of('Range', 'Middle'), 1, 1, 1, 30, enum_of('Element', 'Violet'), 7, 10,
   enum_of('CardRarity', 'R'), 850, 2300, 320, 820, 15, 40, 15, 45, 45, 75, 15, 40, 45, 75, 0, 0, 1, 0, 0,
   0, 0, 0, 0.5, 0.5, 100, 40, 'c05_get', 'c05_home_1', '', '', 'c05_skill', 0, 0, '', 0);

-- Exp a card needs to end each level (level category 1): a curve, one row a level.
CREATE TABLE card_levels (id INTEGER PRIMARY KEY, level_category INTEGER, level INTEGER, max_exp INTEGER);
WITH RECURSIVE n(level) AS (SELECT 1 UNION ALL SELECT level + 1 FROM n WHERE level < 60)
INSERT INTO card_levels SELECT level, 1, level, 50 * level * level + 100 * level FROM n;

-- What an evolution takes: money (cost) and up to three evolution items.
CREATE TABLE evolution_recipes (id INTEGER PRIMARY KEY, cost INTEGER, resource_1_id INTEGER, resource_1_amount INTEGER,
  resource_2_id INTEGER, resource_2_amount INTEGER, resource_3_id INTEGER, resource_3_amount INTEGER);
INSERT INTO evolution_recipes VALUES
  (1, 5000, 1, 2, 2, 1, 0, 0),
  (2, 8000, 1, 3, 3, 1, 0, 0),
  (3, 12000, 2, 3, 3, 2, 0, 0),
  (4, 20000, 2, 4, 3, 3, 0, 0);
