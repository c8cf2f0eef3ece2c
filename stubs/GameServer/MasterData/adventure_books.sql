-- Stand-in seed of the game server: adventure_books.db (Y3/Data/MasterAdventureData.cs, MasterBundleAdventureData.cs):
-- the story album's books; file_id is the scenario a book replays, category_id an AdventureCategory. Finishing
-- a stage gives the books of its scenarios, and those of its finished rewards.
CREATE TABLE adventure_books (id INTEGER PRIMARY KEY, name TEXT, image_id INTEGER, file_id TEXT, category TEXT,
  category_id INTEGER, sub_category TEXT, sub_category_id INTEGER, episode TEXT, episode_id INTEGER, label TEXT,
  display_name TEXT, chapter_name TEXT);
INSERT INTO adventure_books VALUES
  (1, 'A Letter', 1, 'sc001_001_a', 'main', enum_of('AdventureCategory', 'Story'), 'The Quiet Town', 1, 'First Day', 1, '1-1', 'A Letter', 'The Quiet Town'),
  (2, 'Shadows at the Station', 2, 'sc001_002_a', 'main', enum_of('AdventureCategory', 'Story'), 'The Quiet Town', 1, 'First Day', 1, '1-2', 'Shadows at the Station', 'The Quiet Town'),
  (3, 'After the Battle', 3, 'sc001_003_b', 'main', enum_of('AdventureCategory', 'Story'), 'The Quiet Town', 1, 'First Day', 1, '1-3', 'After the Battle', 'The Quiet Town'),
  (5, 'Into the Forest', 5, 'sc002_007_a', 'main', enum_of('AdventureCategory', 'Story'), 'The Far Forest', 2, 'Into the Trees', 3, '2-1', 'Into the Forest', 'The Far Forest'),
  (4, 'Lights on the River', 4, 'ev001_001_a', 'event', enum_of('AdventureCategory', 'Event'), 'Lantern Festival', 1, 'Lights on the River', 1, 'EV-1', 'Lights on the River', 'Lantern Festival');

CREATE TABLE bundle_adventure_books (id INTEGER PRIMARY KEY, name TEXT, image_id INTEGER);
INSERT INTO bundle_adventure_books VALUES (1, 'First Day Collection', 1);
