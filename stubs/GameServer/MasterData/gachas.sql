-- Stand-in seed of the game server: gachas.db (DRAVILOR/Gacha/GachaEntity.cs: MasterGachaTicketData, MasterGachas).
-- gacha_kind is the gacha Kind a ticket draws (DRAVILOR.Gacha.Kind); the lineups are the server's (server.sql).
CREATE TABLE gacha_tickets (id INTEGER PRIMARY KEY, name TEXT, image_id INTEGER, gacha_kind INTEGER, consumption_resource_id INTEGER);
INSERT INTO gacha_tickets VALUES
  (1, 'Friend Ticket', 1, enum_of('Kind', 'Friend'), enum_of('ConsumptionResourceId', 'TicketSingle')),
  (2, 'Star Ticket', 2, enum_of('Kind', 'Billing'), enum_of('ConsumptionResourceId', 'TicketSingle'));

-- The cards or accessories a gacha picks up (shown on its page), by type (Card or Accessory).
CREATE TABLE gachas (id INTEGER PRIMARY KEY, pickup_type TEXT, pickup_id TEXT);
INSERT INTO gachas VALUES
  (1, 'Card', '10031'),
  (2, 'Card', '10021'),
  (3, 'Card', '10041');
