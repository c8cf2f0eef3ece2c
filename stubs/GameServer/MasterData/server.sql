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
  ('adv_se_seconds', '2'),
  ('big_hit_percent', '20'),
  ('max_skill_level', '20'),
  ('enhancement_familiarity', '10'),
  ('max_potential', '10'),
  ('accessory_brave_coin', '1'),
  ('stamina_recovery_price', '50'),
  ('weekday_stamina_recovery_price', '30'),
  ('item_capacity_price', '50'),
  ('item_capacity_step', '10'),
  ('max_item_capacity', '400'),
  ('friend_point_fellow', '10'),
  ('friend_point_guest', '5'),
  ('supporter_count', '10'),
  ('club_slot_count', '3'),
  ('club_quick_finish_price', '1'),
  ('club_big_hit_percent', '15'),
  ('battle_loop_start_time', '60'),
  ('battle_enemy_limit', '12'),
  ('battle_tree_hp', '1000'),
  ('user_exp_per_stamina', '10'),
  ('card_exp_per_stamina', '20'),
  ('battle_familiarity', '5'),
  -- Part of every resource version (a new one makes the client download again); maintenance: its message, none when empty.
  ('resource_version', '1'),
  ('maintenance', '');

-- The pages GET /articles links to (served at /web/articles/<label>).
CREATE TABLE articles (kind INTEGER PRIMARY KEY, label TEXT, title TEXT, body TEXT);
INSERT INTO articles VALUES
  (1, 'topics', 'News', 'The lantern festival event has begun. Visit the story screen to join.'),
  (2, 'defect_topics', 'Known Issues', 'No known issues at the moment.'),
  (3, 'inquiry', 'Contact', 'Write to the support desk of this test server.'),
  (4, 'terms', 'Terms of Use', 'Play fair, be kind, and enjoy the game.');

-- The event episodes' detail pages (an episode's detail_url; served at /web/episodes/<special_episode_id>).
CREATE TABLE event_episode_pages (special_episode_id INTEGER PRIMARY KEY, title TEXT, body TEXT);
INSERT INTO event_episode_pages VALUES
  (1, 'Lights on the River', 'Clear the festival stages to win lanterns; the lanterns drop from every stage until the festival ends.');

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
  (8, enum_of('ItemCategory', 'EvolutionItem'), 10110, 2),
  (9, enum_of('ItemCategory', 'StaminaItem'), 1, 3),
  (10, enum_of('ItemCategory', 'GachaTicket'), 1, 2),
  (11, enum_of('ItemCategory', 'ClubActivityRequest'), 1, 2),
  (12, enum_of('ItemCategory', 'ClubActivityRequest'), 2, 1);

-- What a user's first checkin (past the tutorial) puts into the present box besides the login bonuses.
CREATE TABLE welcome_gifts (id INTEGER PRIMARY KEY, item_category_id INTEGER, master_id INTEGER, quantity INTEGER, message TEXT);
INSERT INTO welcome_gifts VALUES
  (1, enum_of('ItemCategory', 'EnhancementItem'), 2, 2, 'Welcome gift'),
  (2, enum_of('ItemCategory', 'Accessory'), 2, 1, 'Welcome gift');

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
  (10, 2, 3, enum_of('ItemCategory', 'EvolutionItem'), 10120, 1),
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
  (4, 4, 204, '', 'http://app.gameserver.example/web/articles/topics', NULL),
  (5, 5, 205, 'club/0', '', NULL);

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
-- its lineups (a price in a consumption resource for lot_count draws) from its prizes by weight: cards and
-- accessories, the prizes the draw's show and result present.
CREATE TABLE gacha_products (id INTEGER PRIMARY KEY, gacha_id INTEGER, name TEXT, description TEXT, start_at INTEGER,
  end_at INTEGER, banner_id INTEGER, kind INTEGER, pickup_item_category_id INTEGER, pickup_master_id INTEGER);
INSERT INTO gacha_products VALUES
  (1, 1, 'Friend Gacha', 'Draw with friend points or a friend ticket.', 0, 2145916799, 301, enum_of('Kind', 'Friend'), enum_of('ItemCategory', 'Card'), 10031),
  (2, 2, 'Moon Arrow Gacha', 'Mira Kato appears more often.', 0, 2145916799, 302, enum_of('Kind', 'Billing'), enum_of('ItemCategory', 'Card'), 10021),
  (3, 3, 'Beginner Gacha', 'One draw for newcomers, once only.', 0, 2145916799, 303, enum_of('Kind', 'First'), enum_of('ItemCategory', 'Card'), 10041);

-- once_per: '' for a lineup drawn at will, 'day' for one drawn once a game day, 'ever' for one drawn once.
CREATE TABLE gacha_lineups (id INTEGER PRIMARY KEY, product_id INTEGER, once_per TEXT, consumption_resource_id INTEGER,
  consumption_amount INTEGER, lot_count INTEGER);
INSERT INTO gacha_lineups VALUES
  (1, 1, '', enum_of('ConsumptionResourceId', 'FriendPoint'), 100, 1),
  (2, 1, '', enum_of('ConsumptionResourceId', 'FriendPoint'), 1000, 10),
  (3, 1, '', enum_of('ConsumptionResourceId', 'TicketSingle'), 1, 1),
  (4, 2, '', enum_of('ConsumptionResourceId', 'BillingPoint'), 50, 1),
  (5, 2, '', enum_of('ConsumptionResourceId', 'BillingPoint'), 500, 10),
  (6, 2, 'day', enum_of('ConsumptionResourceId', 'DailyBillingPoint'), 10, 1),
  (7, 3, 'ever', enum_of('ConsumptionResourceId', 'BillingPoint'), 0, 1);

CREATE TABLE gacha_prizes (id INTEGER PRIMARY KEY, product_id INTEGER, item_category_id INTEGER, master_id INTEGER,
  quantity INTEGER, weight INTEGER);
INSERT INTO gacha_prizes VALUES
  (1, 1, enum_of('ItemCategory', 'Card'), 10031, 1, 40),
  (2, 1, enum_of('ItemCategory', 'Card'), 10051, 1, 30),
  (3, 1, enum_of('ItemCategory', 'Accessory'), 1, 1, 20),
  (4, 1, enum_of('ItemCategory', 'Accessory'), 2, 1, 10),
  (5, 2, enum_of('ItemCategory', 'Card'), 10021, 1, 20),
  (6, 2, enum_of('ItemCategory', 'Card'), 10011, 1, 30),
  (7, 2, enum_of('ItemCategory', 'Card'), 10041, 1, 5),
  (8, 2, enum_of('ItemCategory', 'Accessory'), 3, 1, 25),
  (9, 2, enum_of('ItemCategory', 'Accessory'), 4, 1, 20),
  (10, 3, enum_of('ItemCategory', 'Card'), 10041, 1, 1);

-- What the cook and the eater say at a card enhancement (EnhancementResultEntitiy).
CREATE TABLE enhancement_lines (id INTEGER PRIMARY KEY, character_id INTEGER, kind TEXT, message TEXT, voice_id TEXT);
INSERT INTO enhancement_lines (character_id, kind, message, voice_id) VALUES
  (1, 'cook', 'One bowl, coming right up!', 'c01_word'), (1, 'eat', 'Warm and filling. Thank you!', 'c01_self'),
  (2, 'cook', 'I measured everything twice.', 'c02_word'), (2, 'eat', 'Just the right amount of salt.', 'c02_self'),
  (3, 'cook', 'Extra noodles, just for you.', 'c03_word'), (3, 'eat', 'I could eat three more.', 'c03_self'),
  (4, 'cook', 'Careful, it is hot.', 'c04_word'), (4, 'eat', 'That gave me strength.', 'c04_self'),
  (5, 'cook', 'Fresh herbs from the garden.', 'c05_word'), (5, 'eat', 'It tastes like spring.', 'c05_self');

-- Missions (MissionListEntity): a mission counts a counter of the user up to its target; a claim sends the
-- rewards to the user. Counters: checkin_days, stage_clears, battle_wins, gacha_draws,
-- card_enhancements, card_evolutions, accessory_enhancements, friends.
CREATE TABLE missions (id INTEGER PRIMARY KEY, title TEXT, reward_message TEXT, rank INTEGER, transition_screen_kind TEXT,
  counter TEXT, target INTEGER, beginner INTEGER);
INSERT INTO missions VALUES
  (1, 'Clear your first stage', 'For your first clear', 1, 'story', 'stage_clears', 1, 1),
  (2, 'Enhance a card', 'For a stronger card', 1, 'card/enhancement', 'card_enhancements', 1, 1),
  (3, 'Draw a gacha', 'For your first draw', 1, 'gacha', 'gacha_draws', 1, 1),
  (4, 'Check in on three days', 'For coming back', 2, '', 'checkin_days', 3, 0),
  (5, 'Win five battles', 'For five victories', 2, 'story', 'battle_wins', 5, 0),
  (6, 'Evolve a card', 'For an evolution', 2, 'card/evolution', 'card_evolutions', 1, 0),
  (7, 'Enhance an accessory', 'For a brighter accessory', 2, 'accessory', 'accessory_enhancements', 1, 0),
  (8, 'Make a friend', 'For a new friend', 3, 'friend', 'friends', 1, 0),
  (9, 'Check in', 'For checking in', 1, '', 'checkin_days', 1, 1);

CREATE TABLE mission_rewards (id INTEGER PRIMARY KEY, mission_id INTEGER, item_category_id INTEGER, master_id INTEGER, quantity INTEGER);
INSERT INTO mission_rewards (mission_id, item_category_id, master_id, quantity) VALUES
  (1, enum_of('ItemCategory', 'BillingPoint'), 0, 20), (1, enum_of('ItemCategory', 'EnhancementItem'), 1, 3),
  (2, enum_of('ItemCategory', 'GameCoinPoint'), 0, 2000),
  (3, enum_of('ItemCategory', 'FriendPoint'), 0, 100),
  (4, enum_of('ItemCategory', 'StaminaItem'), 1, 2),
  (5, enum_of('ItemCategory', 'EvolutionItem'), 10120, 1), (5, enum_of('ItemCategory', 'BillingPoint'), 0, 30),
  (6, enum_of('ItemCategory', 'BraveCoin'), 0, 20),
  (7, enum_of('ItemCategory', 'EvolutionItem'), 20120, 2),
  (8, enum_of('ItemCategory', 'GachaTicket'), 1, 1),
  (9, enum_of('ItemCategory', 'GameCoinPoint'), 0, 500);

-- Rewards for the number of missions claimed, with who shows them.
CREATE TABLE achievement_rewards (id INTEGER PRIMARY KEY, achievement_count INTEGER, item_category_id INTEGER, master_id INTEGER,
  quantity INTEGER, message TEXT, character_id INTEGER, making_character_id INTEGER, voice_id TEXT);
INSERT INTO achievement_rewards (achievement_count, item_category_id, master_id, quantity, message, character_id, making_character_id, voice_id) VALUES
  (3, enum_of('ItemCategory', 'BillingPoint'), 0, 50, 'Three missions done', 1, 2, 'c01_word'),
  (6, enum_of('ItemCategory', 'Accessory'), 3, 1, 'Six missions done', 2, 3, 'c02_word'),
  (9, enum_of('ItemCategory', 'GachaTicket'), 2, 1, 'Every mission done', 3, 1, 'c03_word');

-- The point shop (ShopEntity): the list index is the shop's kind (0 cards, 1 accessories, 2 items: enhancement and
-- evolution items, the kinds its buy buttons show). A product's unit price grows from first_price to last_price
-- over its purchase limit (LogicUtil.CalcPriceByQuantity), in the currencies the shop's screens take (billing points,
-- game coins, brave coins).
CREATE TABLE shops (id TEXT PRIMARY KEY, kind INTEGER, end_at INTEGER);
INSERT INTO shops VALUES ('cards', 0, 0), ('accessories', 1, 0), ('items', 2, 0);

CREATE TABLE shop_products (id INTEGER PRIMARY KEY, shop_id TEXT, sort_order INTEGER, item_category_id INTEGER, item_master_id INTEGER,
  consumption_resource_id INTEGER, first_price INTEGER, last_price INTEGER, growth REAL, purchase_limit_quantity INTEGER);
INSERT INTO shop_products VALUES
  (1, 'cards', 1, enum_of('ItemCategory', 'Card'), 10051, enum_of('ConsumptionResourceId', 'GameCoinPoint'), 3000, 3000, 1.0, 1),
  (2, 'cards', 2, enum_of('ItemCategory', 'Card'), 10011, enum_of('ConsumptionResourceId', 'GameCoinPoint'), 20000, 60000, 1.0, 3),
  (3, 'accessories', 1, enum_of('ItemCategory', 'Accessory'), 1, enum_of('ConsumptionResourceId', 'GameCoinPoint'), 1000, 5000, 1.5, 5),
  (4, 'accessories', 2, enum_of('ItemCategory', 'Accessory'), 2, enum_of('ConsumptionResourceId', 'BraveCoinPoint'), 10, 30, 1.0, 3),
  (5, 'items', 1, enum_of('ItemCategory', 'EnhancementItem'), 1, enum_of('ConsumptionResourceId', 'GameCoinPoint'), 100, 400, 1.2, 20),
  (6, 'items', 2, enum_of('ItemCategory', 'EvolutionItem'), 10110, enum_of('ConsumptionResourceId', 'GameCoinPoint'), 200, 600, 1.0, 5),
  (7, 'items', 3, enum_of('ItemCategory', 'EnhancementItem'), 2, enum_of('ConsumptionResourceId', 'BillingPoint'), 20, 20, 1.0, 10);

-- The store's products of billing points (GET /platform_products); nothing is ever paid on this server.
CREATE TABLE platform_products (product_id TEXT PRIMARY KEY, price INTEGER, point INTEGER);
INSERT INTO platform_products VALUES ('points_small', 120, 10), ('points_medium', 480, 42), ('points_large', 980, 90);

-- Other players (the friend and supporter calls): a leader set of cards, whether they ask a new user to be
-- friends and whether they accept a request.
CREATE TABLE players (id INTEGER PRIMARY KEY, code TEXT, nickname TEXT, comment TEXT, level INTEGER, leader_card_master_id INTEGER,
  leader_level INTEGER, leader_potential INTEGER, support_card_master_id INTEGER, support_level INTEGER, last_login_minutes INTEGER,
  fellowship_count INTEGER, sends_request INTEGER, accepts_request INTEGER);
INSERT INTO players VALUES
  (1, '900000001', 'Kaito', 'Tea after every battle.', 12, 10022, 30, 1, 10031, 15, 30, 8, 1, 1),
  (2, '900000002', 'Nanami', 'Looking for friends!', 20, 10042, 45, 2, 10012, 30, 5, 15, 0, 1),
  (3, '900000003', 'Hiro', 'Busy with exams.', 7, 10011, 12, 0, 0, 0, 1440, 3, 1, 0);

-- Club activity: the requests other players post (a sheet, how long it takes, what it pays the one who does it),
-- and what a sheet the user posts pays back when someone has done it.
CREATE TABLE club_requests (id TEXT PRIMARY KEY, player_id INTEGER, sheet_id INTEGER, time INTEGER, description TEXT,
  item_category_id INTEGER, master_id INTEGER, quantity INTEGER, unit_exp INTEGER, familiarity INTEGER);
INSERT INTO club_requests VALUES
  ('r1', 1, 1, 600, 'The garden needs water before noon.', enum_of('ItemCategory', 'EnhancementItem'), 1, 2, 150, 20),
  ('r2', 2, 2, 1800, 'The cat was last seen near the bakery.', enum_of('ItemCategory', 'GameCoinPoint'), 0, 3000, 300, 30),
  ('r3', 3, 3, 3600, 'We need two more hands at the stall.', enum_of('ItemCategory', 'EvolutionItem'), 10110, 1, 500, 50);

CREATE TABLE club_sheet_rewards (sheet_id INTEGER PRIMARY KEY, time INTEGER, item_category_id INTEGER, master_id INTEGER, quantity INTEGER,
  challenger_player_id INTEGER);
INSERT INTO club_sheet_rewards VALUES
  (1, 600, enum_of('ItemCategory', 'FriendPoint'), 0, 30, 1),
  (2, 1800, enum_of('ItemCategory', 'GameCoinPoint'), 0, 2000, 2),
  (3, 3600, enum_of('ItemCategory', 'EnhancementItem'), 2, 1, 3);

-- Event chapters run between start_at and end_at (unix seconds).
CREATE TABLE event_periods (special_chapter_id INTEGER PRIMARY KEY, start_at INTEGER, end_at INTEGER);
INSERT INTO event_periods VALUES (9001, 1577836800, 2114380800), (9002, 1577836800, 2114380800);

-- Battles (QuestTransactionUpdateEntity). A character's battle values (character 0 for any other); a card's
-- attack radius is attack_radius times its AttackType (1 short, 2 middle, 3 long).
CREATE TABLE battle_characters (character_id INTEGER PRIMARY KEY, radius REAL, attack_radius REAL, attack_pace REAL, move_speed REAL,
  defense INTEGER, hit_rate REAL, different_line_attack INTEGER);
INSERT INTO battle_characters VALUES
  (0, 0.5, 1.0, 1.2, 1.0, 20, 0.95, 0),
  (1, 0.5, 1.2, 1.0, 1.2, 30, 0.95, 0),
  (2, 0.5, 1.5, 1.5, 0.9, 15, 0.98, 1),
  (3, 0.6, 1.0, 1.2, 1.0, 40, 0.92, 0),
  (4, 0.5, 1.3, 0.9, 1.3, 25, 0.96, 0),
  (5, 0.5, 1.4, 1.3, 1.0, 20, 0.97, 1);

-- Enemies: enemy_type names their bundle (battle/enemy_%04d); skills are active (with weight and interval) or passive.
CREATE TABLE enemies (id TEXT PRIMARY KEY, enemy_type INTEGER, name TEXT, image_scale REAL, exp INTEGER, exp_per_attack INTEGER,
  size_type INTEGER, move_type INTEGER, move_to_x REAL, wait_time REAL, move_time REAL, lc_move_type INTEGER, lc_trigger_type INTEGER,
  lc_max_count INTEGER, lc_interval REAL, radius REAL, attack INTEGER, hp INTEGER, attack_radius REAL, attack_pace REAL, move_speed REAL,
  defense INTEGER, avoid_rate REAL, hit_rate REAL, footing_point REAL, critical_point REAL, battle_item_drop_rate REAL, battle_item_id INTEGER,
  notice INTEGER, vertex INTEGER, attack_effect_size INTEGER, attack_type INTEGER, hp_gauge_type INTEGER, hit_effect_height REAL,
  as_first_interval REAL);
INSERT INTO enemies VALUES
  ('shade', 1, 'Shade', 1.0, 10, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0.5, 120, 800, 1.0, 1.5, 0.8, 10, 0.02, 0.9, 30, 10, 0.1, 1, 0, 0, 1, 1, 0, 1.0, 5),
  ('wisp', 2, 'Wisp', 0.8, 8, 1, 1, 2, 0, 0, 0, 0, 0, 0, 0, 0.4, 90, 500, 2.0, 1.2, 1.2, 5, 0.05, 0.9, 20, 15, 0.1, 1, 0, 0, 1, 3, 0, 0.8, 5),
  ('golem', 3, 'Stone Golem', 1.5, 30, 3, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0.8, 200, 2500, 1.2, 2.0, 0.5, 40, 0.0, 0.85, 80, 5, 0.2, 1, 0, 0, 2, 1, 0, 1.5, 8),
  ('keeper', 4, 'Station Master', 2.0, 100, 5, 3, 1, 0, 0, 0, 0, 0, 0, 0, 1.0, 300, 8000, 1.5, 1.8, 0.6, 50, 0.03, 0.95, 120, 20, 0, 0, 1, 1, 3, 2, 1, 2.0, 6),
  ('spirit', 5, 'River Spirit', 2.0, 120, 5, 3, 2, 0, 0, 0, 0, 0, 0, 0, 1.0, 320, 9000, 2.5, 1.6, 0.7, 40, 0.05, 0.95, 100, 25, 0, 0, 1, 1, 3, 3, 1, 2.0, 6);

CREATE TABLE enemy_skills (id INTEGER PRIMARY KEY, enemy_id TEXT, kind TEXT, skill_id INTEGER, level INTEGER, weight REAL, interval REAL);
INSERT INTO enemy_skills (enemy_id, kind, skill_id, level, weight, interval) VALUES
  ('keeper', 'active', 1, 3, 1.0, 12), ('keeper', 'passive', 1, 2, 0, 0),
  ('spirit', 'active', 2, 3, 1.0, 10), ('golem', 'passive', 3, 1, 0, 0), ('golem', 'active', 4, 1, 1.0, 8);

-- The waves of each stage (event 1 for the special stages): when an enemy appears,
-- on which lane (0-2), how strong, and the drop box it leaves when destroyed. element is Battle.BattleMain.AttributeType (RED 1, BLUE 2, GREEN 3,
-- YELLOW 4, PURPLE 5; the battle's enums are not in the build yet, so their numbers stand here).
CREATE TABLE stage_waves (id TEXT PRIMARY KEY, stage_id INTEGER, event INTEGER, pop_time REAL, battle_level INTEGER, line_num INTEGER,
  enemy_id TEXT, atk_level REAL, hp_level REAL, element INTEGER, drop_box_type INTEGER);
INSERT INTO stage_waves VALUES
  ('w1002a', 1002, 0, 2, 1, 1, 'shade', 1.0, 1.0, 1, 1),
  ('w1002b', 1002, 0, 6, 1, 2, 'wisp', 1.0, 1.0, 1, NULL),
  ('w1002c', 1002, 0, 10, 2, 0, 'shade', 1.1, 1.2, 1, 1),
  ('w1003a', 1003, 0, 2, 2, 2, 'golem', 1.0, 1.0, 2, 2),
  ('w1003b', 1003, 0, 8, 2, 1, 'wisp', 1.1, 1.1, 1, NULL),
  ('w1004a', 1004, 0, 2, 2, 1, 'wisp', 1.1, 1.1, 2, 1),
  ('w1004b', 1004, 0, 5, 2, 0, 'shade', 1.2, 1.2, 2, 1),
  ('w1005a', 1005, 0, 3, 3, 2, 'golem', 1.2, 1.3, 4, 2),
  ('w1006a', 1006, 0, 2, 3, 1, 'shade', 1.3, 1.3, 3, 1),
  ('w1006b', 1006, 0, 6, 3, 2, 'golem', 1.3, 1.4, 3, 2),
  ('w5001a', 5001, 1, 2, 2, 1, 'wisp', 1.2, 1.2, 4, 3),
  ('w5002a', 5002, 1, 2, 3, 2, 'golem', 1.3, 1.4, 5, 3),
  ('w5101a', 5101, 1, 2, 2, 1, 'shade', 1.0, 1.0, 5, 1);

CREATE TABLE stage_bosses (id TEXT PRIMARY KEY, stage_id INTEGER, event INTEGER, enemy_id TEXT, line_num INTEGER, pop_value REAL,
  pop_type INTEGER, drop_box_type INTEGER, element INTEGER, battle_level INTEGER, atk_level REAL, hp_level REAL);
INSERT INTO stage_bosses VALUES
  ('b1002', 1002, 0, 'golem', 2, 4, 1, 2, 1, 2, 1.0, 1.0),
  ('b1003', 1003, 0, 'keeper', 2, 20, 1, 2, 1, 3, 1.0, 1.0),
  ('b1004', 1004, 0, 'golem', 2, 15, 1, 2, 2, 3, 1.1, 1.1),
  ('b1005', 1005, 0, 'keeper', 2, 20, 1, 2, 4, 4, 1.2, 1.2),
  ('b1006', 1006, 0, 'golem', 2, 20, 1, 2, 3, 4, 1.3, 1.3),
  ('b5001', 5001, 1, 'spirit', 2, 20, 1, 3, 4, 3, 1.0, 1.0),
  ('b5002', 5002, 1, 'spirit', 2, 25, 1, 3, 5, 4, 1.2, 1.2),
  ('b5101', 5101, 1, 'golem', 2, 15, 1, 2, 5, 2, 1.0, 1.0);

-- What a drop box holds, one item drawn by weight.
CREATE TABLE drop_boxes (id INTEGER PRIMARY KEY, type INTEGER, item_category_id INTEGER, master_id INTEGER, quantity INTEGER, weight INTEGER);
INSERT INTO drop_boxes (type, item_category_id, master_id, quantity, weight) VALUES
  (1, enum_of('ItemCategory', 'EnhancementItem'), 1, 1, 70), (1, enum_of('ItemCategory', 'GameCoinPoint'), 0, 200, 30),
  (2, enum_of('ItemCategory', 'EnhancementItem'), 2, 1, 50), (2, enum_of('ItemCategory', 'EvolutionItem'), 10110, 1, 30), (2, enum_of('ItemCategory', 'EvolutionItem'), 20120, 1, 20),
  (3, enum_of('ItemCategory', 'EvolutionItem'), 10120, 1, 40), (3, enum_of('ItemCategory', 'GachaTicket'), 1, 1, 10), (3, enum_of('ItemCategory', 'FriendPoint'), 0, 50, 50);
