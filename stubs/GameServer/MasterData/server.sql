-- Stand-in seed of the game server: the tables only the server reads (they are not sent to the client). Item
-- categories and other client enums are given by enum_of, which answers the client enums' numbers.
CREATE TABLE settings (key TEXT PRIMARY KEY, value TEXT);
INSERT INTO settings VALUES
  ('required_app_version', '1.0.0'),
  ('regulation_version', '1'),
  ('tutorial_scenario_id', 'ss001_m001_a'),
  ('tutorial_end_progress', enum_of('TutorialState', 'StageFinished')),
  ('nickname_max_length', '10'),
  ('new_user_money', '10000'),
  ('new_user_friend_point', '100'),
  ('new_user_free_billing_point', '300'),
  ('stamina_recovery_second', '300'),
  ('max_weekday_stamina', '5'),
  ('weekday_stamina_recovery_second', '7200'),
  ('deck_count', '5'),
  ('se_seconds', '1'),
  ('voice_seconds', '3'),
  ('adv_bgm_seconds', '120'),
  ('adv_se_seconds', '2');

-- The pages GET /articles links to (served at /web/articles/<label>).
CREATE TABLE articles (kind INTEGER PRIMARY KEY, label TEXT, title TEXT, body TEXT);
INSERT INTO articles VALUES
  (1, 'topics', 'News', 'The lantern festival event has begun. Visit the story screen to join.'),
  (2, 'defect_topics', 'Known Issues', 'No known issues at the moment.'),
  (3, 'inquiry', 'Contact', 'Write to the support desk of this test server.'),
  (4, 'terms', 'Terms of Use', 'Play fair, be kind, and enjoy the game.');

-- What a new user starts with.
CREATE TABLE new_user_grants (id INTEGER PRIMARY KEY, item_category_id INTEGER, content_id INTEGER, quantity INTEGER);
INSERT INTO new_user_grants VALUES
  (1, enum_of('ItemCategory', 'Card'), 10011, 1),
  (2, enum_of('ItemCategory', 'Card'), 10021, 1),
  (3, enum_of('ItemCategory', 'Card'), 10031, 1),
  (4, enum_of('ItemCategory', 'Card'), 10051, 1),
  (5, enum_of('ItemCategory', 'Accessory'), 1, 2),
  (6, enum_of('ItemCategory', 'EnhancementItem'), 1, 10),
  (7, enum_of('ItemCategory', 'EnhancementItem'), 2, 3),
  (8, enum_of('ItemCategory', 'EvolutionItem'), 1, 2),
  (9, enum_of('ItemCategory', 'StaminaItem'), 1, 3),
  (10, enum_of('ItemCategory', 'GachaTicket'), 1, 2);

-- Login bonuses (LoginBonusData): a daily calendar that repeats, a start dash for the first days, and a
-- continue bonus every seventh day. The item of the day goes to the present box.
CREATE TABLE login_bonuses (id INTEGER PRIMARY KEY, bonus_category_id INTEGER, name TEXT, character_id INTEGER,
  first_message TEXT, first_message_voice_id TEXT, second_message TEXT, second_message_voice_id TEXT);
INSERT INTO login_bonuses VALUES
  (1, enum_of('BonusCategory', 'Daily'), 'Daily Bonus', 1, 'Welcome back!', 'c01_morning', 'See you tomorrow too.', 'c01_word'),
  (2, enum_of('BonusCategory', 'StartDash'), 'Welcome Week', 2, 'Glad you joined us.', 'c02_morning', 'Come back every day this week.', 'c02_word'),
  (3, enum_of('BonusCategory', 'Continue'), 'Seven Days', 3, 'A whole week together!', 'c03_morning', 'Here is something special.', 'c03_word');

CREATE TABLE login_bonus_items (id INTEGER PRIMARY KEY, login_bonus_id INTEGER, day INTEGER, item_category_id INTEGER,
  master_id INTEGER, amount INTEGER);
INSERT INTO login_bonus_items VALUES
  (1, 1, 1, enum_of('ItemCategory', 'GameCoinPoint'), 0, 1000),
  (2, 1, 2, enum_of('ItemCategory', 'EnhancementItem'), 1, 3),
  (3, 1, 3, enum_of('ItemCategory', 'FriendPoint'), 0, 50),
  (4, 1, 4, enum_of('ItemCategory', 'StaminaItem'), 1, 1),
  (5, 1, 5, enum_of('ItemCategory', 'EnhancementItem'), 2, 2),
  (6, 1, 6, enum_of('ItemCategory', 'GameCoinPoint'), 0, 2000),
  (7, 1, 7, enum_of('ItemCategory', 'BillingPoint'), 0, 30),
  (8, 2, 1, enum_of('ItemCategory', 'BillingPoint'), 0, 50),
  (9, 2, 2, enum_of('ItemCategory', 'GachaTicket'), 1, 1),
  (10, 2, 3, enum_of('ItemCategory', 'EvolutionItem'), 2, 1),
  (11, 2, 4, enum_of('ItemCategory', 'BillingPoint'), 0, 50),
  (12, 2, 5, enum_of('ItemCategory', 'Accessory'), 2, 1),
  (13, 2, 6, enum_of('ItemCategory', 'StaminaItem'), 2, 1),
  (14, 2, 7, enum_of('ItemCategory', 'GachaTicket'), 2, 1),
  (15, 3, 7, enum_of('ItemCategory', 'BillingPoint'), 0, 100);

-- Home banners; one with a target shows only while the target is open to the user (a gacha lineup, a chapter).
CREATE TABLE banners (id INTEGER PRIMARY KEY, priority INTEGER, image_id INTEGER, transition_screen_kind TEXT,
  transition_url TEXT, target_id INTEGER);
INSERT INTO banners VALUES
  (1, 1, 201, 'gacha', '', 2),
  (2, 2, 202, 'story', '', 2),
  (3, 3, 203, 'card/enhancement', '', NULL),
  (4, 4, 204, '', 'http://app.gameserver.example/web/articles/topics', NULL);

-- The common cue sheets (the cue sheet stand-in's text form: a cue and its length in seconds). The system sound
-- effects come from DRAVILOR.Sound.SEList, card and character voices from their master rows.
CREATE TABLE sound_cues (id INTEGER PRIMARY KEY, sheet TEXT, cue TEXT, seconds INTEGER);
INSERT INTO sound_cues (sheet, cue, seconds) VALUES
  ('common_bgm', 'bgm_title', 90), ('common_bgm', 'bgm_home', 120), ('common_bgm', 'bgm_normal', 120),
  ('common_bgm', 'bgm_wave3', 120), ('common_bgm', 'bgm_boss', 120), ('common_bgm', 'bgm_mankai', 60),
  ('common_bgm', 'bgm_gacha_a', 30), ('common_bgm', 'bgm_gacha_b', 30), ('common_bgm', 'bgm_evolution', 20),
  ('common_bgm', 'bgm_adv_02', 120), ('common_bgm', 'bgm_adv_06', 120),
  ('jingle', 'jingle_battle_win', 5),
  ('system_voice', 'title_call', 2), ('system_voice', 'voice_01', 2), ('system_voice', 'voice_02', 2);

-- Gachas (GachaProductData): each open between start_at and end_at (unix seconds; 0 for no limit), drawn through
-- its lineups (a price in a consumption resource for lot_count draws) from its prizes by weight.
CREATE TABLE gacha_products (id INTEGER PRIMARY KEY, gacha_id INTEGER, name TEXT, description TEXT, start_at INTEGER,
  end_at INTEGER, banner_id INTEGER, kind INTEGER, pickup_item_category_id INTEGER, pickup_master_id INTEGER);
INSERT INTO gacha_products VALUES
  (1, 1, 'Friend Gacha', 'Draw with friend points or a friend ticket.', 0, 0, 301, enum_of('Kind', 'Friend'), enum_of('ItemCategory', 'Card'), 10031),
  (2, 2, 'Moon Arrow Gacha', 'Mira Kato appears more often.', 0, 0, 302, enum_of('Kind', 'Billing'), enum_of('ItemCategory', 'Card'), 10021),
  (3, 3, 'Beginner Gacha', 'One draw for newcomers, once only.', 0, 0, 303, enum_of('Kind', 'First'), enum_of('ItemCategory', 'Card'), 10041);

-- consumable: false for a lineup that can be drawn only once per user (a daily or first-time price).
CREATE TABLE gacha_lineups (id INTEGER PRIMARY KEY, product_id INTEGER, consumable INTEGER, consumption_resource_id INTEGER,
  consumption_amount INTEGER, lot_count INTEGER);
INSERT INTO gacha_lineups VALUES
  (1, 1, 1, enum_of('ConsumptionResourceId', 'FriendPoint'), 100, 1),
  (2, 1, 1, enum_of('ConsumptionResourceId', 'FriendPoint'), 1000, 10),
  (3, 1, 1, enum_of('ConsumptionResourceId', 'TicketSingle'), 1, 1),
  (4, 2, 1, enum_of('ConsumptionResourceId', 'BillingPoint'), 50, 1),
  (5, 2, 1, enum_of('ConsumptionResourceId', 'BillingPoint'), 500, 10),
  (6, 2, 0, enum_of('ConsumptionResourceId', 'DailyBillingPoint'), 10, 1),
  (7, 3, 0, enum_of('ConsumptionResourceId', 'BillingPoint'), 0, 1);

CREATE TABLE gacha_prizes (id INTEGER PRIMARY KEY, product_id INTEGER, item_category_id INTEGER, master_id INTEGER,
  quantity INTEGER, weight INTEGER);
INSERT INTO gacha_prizes VALUES
  (1, 1, enum_of('ItemCategory', 'Card'), 10031, 1, 40),
  (2, 1, enum_of('ItemCategory', 'Card'), 10051, 1, 30),
  (3, 1, enum_of('ItemCategory', 'Accessory'), 1, 1, 20),
  (4, 1, enum_of('ItemCategory', 'EnhancementItem'), 1, 3, 10),
  (5, 2, enum_of('ItemCategory', 'Card'), 10021, 1, 20),
  (6, 2, enum_of('ItemCategory', 'Card'), 10011, 1, 30),
  (7, 2, enum_of('ItemCategory', 'Card'), 10041, 1, 5),
  (8, 2, enum_of('ItemCategory', 'Accessory'), 3, 1, 25),
  (9, 2, enum_of('ItemCategory', 'Accessory'), 4, 1, 20),
  (10, 3, enum_of('ItemCategory', 'Card'), 10041, 1, 1);
