-- Stand-in seed of the game server: characters.db (Y3/Data/MasterCharacterData.cs, MasterFamiliarityLevelsData.cs).
CREATE TABLE characters (id INTEGER PRIMARY KEY, name TEXT, cv_name TEXT, self_voice_id TEXT, morning_voice_id TEXT,
  daytime_voice_id TEXT, night_voice_id TEXT, sleep_voice_id TEXT, a_word_voice_id TEXT);
INSERT INTO characters VALUES
  (1, 'Aki Hoshino', 'Voice One',   'c01_self', 'c01_morning', 'c01_day', 'c01_night', 'c01_sleep', 'c01_word'),
  (2, 'Mira Kato',   'Voice Two',   'c02_self', 'c02_morning', 'c02_day', 'c02_night', 'c02_sleep', 'c02_word'),
  (3, 'Rin Tanaka',  'Voice Three', 'c03_self', 'c03_morning', 'c03_day', 'c03_night', 'c03_sleep', 'c03_word'),
  (4, 'Sora Ito',    'Voice Four',  'c04_self', 'c04_morning', 'c04_day', 'c04_night', 'c04_sleep', 'c04_word'),
  (5, 'Yui Mori',    'Voice Five',  'c05_self', 'c05_morning', 'c05_day', 'c05_night', 'c05_sleep', 'c05_word');

-- Familiarity between two characters: max_exp is the familiarity that ends the level.
CREATE TABLE familiarity_levels (id INTEGER PRIMARY KEY, level INTEGER, max_exp INTEGER, support_point_bonus INTEGER,
  hit_point_coefficient REAL, attack_coefficient REAL);
INSERT INTO familiarity_levels VALUES
  (1, 1, 100, 0, 1.0, 1.0),
  (2, 2, 300, 1, 1.02, 1.02),
  (3, 3, 700, 2, 1.05, 1.05),
  (4, 4, 1500, 3, 1.08, 1.08),
  (5, 5, 3000, 5, 1.12, 1.12);
