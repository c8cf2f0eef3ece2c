-- Stand-in seed of the game server: brave_system.db (Y3/Data/MstBraveSystemComponentData.cs). A component's level
-- is raised by the skill row of its skill_category at that level, which names a recipe: brave coins (cost) and a
-- brave resource (an evolution item). Component 301 is the skill reload (BraveSystemComponentData.ReloadID).
CREATE TABLE brave_system_components (id INTEGER PRIMARY KEY, name TEXT, kind INTEGER, max_level INTEGER,
  skill_category INTEGER, description TEXT, image_id INTEGER);
INSERT INTO brave_system_components VALUES
  (101, 'Vanguard Drill', 1, 3, 1, 'Raises the attack of the front pair: [effect].', 101),
  (201, 'Field Kitchen', 2, 3, 2, 'Raises the hit points of every pair: [effect].', 201),
  (301, 'Quick Reload', 3, 2, 3, 'Shortens the wait between skills: [effect].', 301);

CREATE TABLE brave_system_component_recipes (id INTEGER PRIMARY KEY, cost INTEGER, resource_1_id INTEGER,
  resource_1_amount INTEGER, resource_2_id INTEGER, resource_2_amount INTEGER, resource_3_id INTEGER, resource_3_amount INTEGER);
INSERT INTO brave_system_component_recipes VALUES
  (1, 10, 20120, 1, 0, 0, 0, 0),
  (2, 20, 20220, 2, 0, 0, 0, 0),
  (3, 40, 20320, 3, 0, 0, 0, 0);

CREATE TABLE brave_system_component_skills (id INTEGER PRIMARY KEY, category INTEGER, level INTEGER, brave_system_component_recipe_id INTEGER);
INSERT INTO brave_system_component_skills VALUES
  (1, 1, 0, 1), (2, 1, 1, 2), (3, 1, 2, 3),
  (4, 2, 0, 1), (5, 2, 1, 2), (6, 2, 2, 3),
  (7, 3, 0, 2), (8, 3, 1, 3);

CREATE TABLE brave_system_component_effects (id INTEGER PRIMARY KEY, effect TEXT, level INTEGER, brave_system_component_id INTEGER);
INSERT INTO brave_system_component_effects VALUES
  (1, 'Front attack +5%', 1, 101), (2, 'Front attack +10%', 2, 101), (3, 'Front attack +15%', 3, 101),
  (4, 'Hit points +5%', 1, 201), (5, 'Hit points +10%', 2, 201), (6, 'Hit points +15%', 3, 201),
  (7, 'Skill wait -10%', 1, 301), (8, 'Skill wait -20%', 2, 301),
  (9, 'Front attack +0%', 0, 101), (10, 'Hit points +0%', 0, 201), (11, 'Skill wait -0%', 0, 301);
