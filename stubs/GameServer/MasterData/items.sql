-- Stand-in seed of the game server: items.db (Y3/Data/MasterEnhancementItemData.cs, MasterEvolutionItemData.cs,
-- MasterStaminaItemData.cs, MasterClubActivityData.cs, MasterGiftData.cs).
CREATE TABLE enhancement_items (id INTEGER PRIMARY KEY, name TEXT, image_id INTEGER, exp INTEGER, disposal_price INTEGER,
  active_skill_level_potential INTEGER, cost_coefficient REAL, description TEXT);
INSERT INTO enhancement_items VALUES
  (1, 'Plain Noodles', 1, 100, 10, 1, 1.0, 'A simple bowl. A little experience.'),
  (2, 'Fox Noodles', 2, 400, 40, 3, 1.5, 'Fried tofu on top. Good experience.'),
  (3, 'Feast Noodles', 3, 1500, 150, 8, 2.5, 'Everything on top. Plenty of experience.');

CREATE TABLE evolution_items (id INTEGER PRIMARY KEY, name TEXT, image_id INTEGER, type_name TEXT, category TEXT, description TEXT);
INSERT INTO evolution_items VALUES
  -- The evolution materials: a type's grades, the id's tens digit its grade (the item list's columns).
  (10110, 'Small Seed', 1, 'Flower', 'common', 'Used to evolve cards.'),
  (10120, 'Bright Bud', 2, 'Flower', 'common', 'Used to evolve stronger cards.'),
  (10130, 'Star Flower', 3, 'Flower', 'rare', 'Used for the last steps of evolution.'),
  -- The brave system's resources (EvolutionItemData.IDType).
  (20120, 'Brave Spark', 20120, 'brave', 'brave', 'Used to raise brave system components.'),
  (20220, 'Brave Flame', 20220, 'brave', 'brave', 'Used to raise brave system components further.'),
  (20320, 'Brave Blaze', 20320, 'brave', 'brave', 'Used for the highest component levels.');

-- add_type: 1 restores a number of points, 2 restores to full.
CREATE TABLE stamina_items (id INTEGER PRIMARY KEY, name TEXT, image_id INTEGER, stamina INTEGER, add_type INTEGER, description TEXT);
INSERT INTO stamina_items VALUES
  (1, 'Rice Ball', 1, 30, 1, 'Restores 30 stamina.'),
  (2, 'Bento Box', 2, 0, 2, 'Restores stamina to full.');

-- MasterClubActivityData's name is its title.
CREATE TABLE activity_request_sheets (id INTEGER PRIMARY KEY, image_id INTEGER, title TEXT);
INSERT INTO activity_request_sheets VALUES
  (1, 1, 'Water the school garden'),
  (2, 2, 'Find the neighbour''s cat'),
  (3, 3, 'Run a stall at the festival');

-- content_type names the item category of the content.
CREATE TABLE gifts (id INTEGER PRIMARY KEY, content_id INTEGER, content_type TEXT, quantity INTEGER, title TEXT, message TEXT);
INSERT INTO gifts VALUES
  (1, 1, 'EnhancementItem', 5, 'Welcome', 'A gift to start with.'),
  (2, 1, 'StaminaItem', 2, 'Thank you', 'For playing with us.'),
  (3, 3, 'Accessory', 1, 'Awakening reward', 'Rin Tanaka''s awakening reward.');
