-- Stand-in seed of the game server: user_levels.db (MasterUserLevelData): exp to end each level, the stamina,
-- friend and enhancement item box sizes of the level.
CREATE TABLE user_levels (id INTEGER PRIMARY KEY, level INTEGER, max_exp INTEGER, max_stamina INTEGER, max_fellow INTEGER,
  enhancement_item_capacity INTEGER);
WITH RECURSIVE n(level) AS (SELECT 1 UNION ALL SELECT level + 1 FROM n WHERE level < 50)
INSERT INTO user_levels SELECT level, level, 30 * level * level + 70 * level, 50 + 2 * level, 10 + level / 2, 100 + 5 * level FROM n;
