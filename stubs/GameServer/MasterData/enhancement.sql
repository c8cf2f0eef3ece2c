-- Stand-in seed of the game server: enhancement.db (Y3/Data/MasterNoodleData.cs): the dishes a card enhancement
-- cooks, with their exp coefficient in percent.
CREATE TABLE noodles (id INTEGER PRIMARY KEY, name TEXT, exp_coefficient INTEGER, image_id INTEGER);
INSERT INTO noodles VALUES
  (1, 'Everyday Bowl', 100, 1),
  (2, 'Lucky Bowl', 150, 2),
  (3, 'Grand Bowl', 200, 3);
