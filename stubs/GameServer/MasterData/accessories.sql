-- Stand-in seed of the game server: accessories.db (Y3/Data/MasterAccessoryData.cs, MasterAccessoryLevelData.cs).
-- rarity is AccessoryRarity, element Element (enum_of gives the client enums' numbers); skill_id a passive skill.
CREATE TABLE accessories (id INTEGER PRIMARY KEY, name TEXT, rarity INTEGER, element INTEGER, max_level INTEGER,
  min_cost INTEGER, max_cost INTEGER, min_hit_point INTEGER, max_hit_point INTEGER, min_attack INTEGER,
  max_attack INTEGER, skill_id INTEGER, unique_id INTEGER);
INSERT INTO accessories VALUES
  (1, 'Tin Ring', enum_of('AccessoryRarity', 'N'), enum_of('Element', 'Red'), 5, 1, 3, 50, 150, 10, 40, 1, 1),
  (2, 'River Charm', enum_of('AccessoryRarity', 'R'), enum_of('Element', 'Blue'), 8, 2, 5, 80, 260, 20, 70, 2, 2),
  (3, 'Leaf Brooch', enum_of('AccessoryRarity', 'SR'), enum_of('Element', 'Green'), 10, 3, 7, 120, 400, 30, 110, 3, 3),
  (4, 'Sun Pendant', enum_of('AccessoryRarity', 'SSR'), enum_of('Element', 'Yellow'), 12, 4, 9, 160, 560, 45, 160, 1, 4);

-- What each level takes, by rarity: duplicates of the accessory (need_amount) and money.
CREATE TABLE accessory_levels (id INTEGER PRIMARY KEY, rarity INTEGER, level INTEGER, need_amount INTEGER, money INTEGER);
WITH RECURSIVE r(step, rarity) AS (VALUES (1, enum_of('AccessoryRarity', 'N')), (2, enum_of('AccessoryRarity', 'R')),
    (3, enum_of('AccessoryRarity', 'SR')), (4, enum_of('AccessoryRarity', 'SSR'))),
  l(level) AS (SELECT 1 UNION ALL SELECT level + 1 FROM l WHERE level < 12)
INSERT INTO accessory_levels SELECT step * 100 + level, rarity, level,
  CASE WHEN level = 1 THEN 0 ELSE (level + 1) / 2 END, CASE WHEN level = 1 THEN 0 ELSE 500 * step * (level - 1) END
  FROM r, l;
