// Stand-in of the game server: the shops, the billing point shop and in-app purchases. Nothing is ever
// paid here: a purchase receipt is refused, so the paid points never grow.
using System;
using System.Linq;
using DRAVILOR.Data;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A purchase or draw in two steps: the POST makes it, the PUT settles it (once).</summary>
        public Transaction NewTransaction(User user, string kind, long target, long sub = 0)
        {
            user.Transactions.RemoveAll(t => t.Settled);
            var t = new Transaction { Id = State.NewId(), Kind = kind, TargetId = target, SubId = sub };
            user.Transactions.Add(t);
            return t;
        }

        public Transaction Settle(User user, long id, string kind, long target)
        {
            var t = user.Transactions.FirstOrDefault(x => x.Id == id && x.Kind == kind && x.TargetId == target)
                ?? throw new ApiError(404, "E5001", "no such transaction");
            if (t.Settled) throw new ApiError(409, "E5002", "the transaction is settled already");
            t.Settled = true;
            return t;
        }

        void RouteShop()
        {
            Route("GET", "/shops", c => Obj("shops", Arr(Master.Rows("SELECT * FROM shops ORDER BY kind").Select(shop => Obj(
                "id", shop.Str("id"), "end_at", shop.Int("end_at"),
                "products", Dict(Master.Rows("SELECT * FROM shop_products WHERE shop_id = $1 ORDER BY sort_order", shop.Str("id")), p => p.Long("id"), p => Obj(
                    "id", p.Long("id"), "order", p.Int("sort_order"), "item_category_id", p.Int("item_category_id"), "item_master_id", p.Long("item_master_id"),
                    "consumption_resource_id", p.Int("consumption_resource_id"), "first_price", p.Int("first_price"), "last_price", p.Int("last_price"),
                    "growth", p.Double("growth"), "purchase_limit_quantity", p.Int("purchase_limit_quantity"),
                    "purchased_quantity", c.User.Count("shop:" + p.Long("id")))))).ToList())));

            Route("POST", "/shops/(\\w+)/products/(\\d+)/transactions", c =>
            {
                var product = ShopProduct(c.Segment(1), c.Id(2));
                int quantity = Int(Member(c.Body, "transaction"), "quantity");
                PayProduct(c.User, product, quantity, false);
                var t = NewTransaction(c.User, "shop", product.Long("id"));
                t.Count = quantity;
                return Obj("transaction", Obj("id", t.Id, "shop_product_id", product.Long("id")));
            });

            Route("PUT", "/shops/(\\w+)/products/(\\d+)/transactions/(\\d+)", c =>
            {
                var product = ShopProduct(c.Segment(1), c.Id(2));
                var t = Settle(c.User, c.Id(3), "shop", product.Long("id"));
                PayProduct(c.User, product, t.Count, true);
                Grant(c.User, product.Int("item_category_id"), product.Long("item_master_id"), t.Count);
                c.User.AddCount("shop:" + product.Long("id"), t.Count);
                return Obj("shop_id", c.Segment(1));
            });

            Route("GET", "/billing_point_shop", c => Obj("billing_point_shop", Obj(
                "stamina_recovery", Obj("point_amount", SettingInt("stamina_recovery_price")),
                "weekday_stamina_recovery", Obj("point_amount", SettingInt("weekday_stamina_recovery_price")),
                "enhancement_item_capacity", Obj("point_amount", SettingInt("item_capacity_price"), "added_capacity", SettingInt("item_capacity_step"),
                    "max_capacity", SettingInt("max_item_capacity")))));

            // Stamina and weekday stamina (each its maximum more, as the confirm popups show) and room in the item box, for billing points.
            foreach (var (path, kind) in new[] { ("stamina_recovery", "stamina_recovery"), ("weekday_stamina_recovery", "weekday_stamina_recovery"), ("enhancement_item_capacity", "item_capacity") })
            {
                Route("POST", "/billing_point_shop/" + path + "/transactions", c =>
                {
                    CheckBillingService(c.User, kind);
                    return Obj("transaction", WithStamina(c.User, kind, Obj("id", NewTransaction(c.User, kind, 0).Id)));
                });
                Route("PUT", "/billing_point_shop/" + path + "/transactions/(\\d+)", c =>
                {
                    Settle(c.User, c.Id(), kind, 0);
                    CheckBillingService(c.User, kind);
                    PayBilling(c.User, SettingInt(kind == "item_capacity" ? "item_capacity_price" : kind + "_price"));
                    switch (kind)
                    {
                        case "stamina_recovery":
                            SetStamina(c.User, Stamina(c.User) + UserLevel(c.User).Int("max_stamina"));
                            return Obj("stamina", StaminaJson(c.User));
                        case "weekday_stamina_recovery":
                            SetWeekdayStamina(c.User, WeekdayStamina(c.User) + SettingInt("max_weekday_stamina"));
                            return Obj("weekday_stamina", WithStamina(c.User, kind, Obj("id", c.Id())));
                        default:
                            c.User.ExtraItemCapacity += SettingInt("item_capacity_step");
                            return Obj("enhancement_item_capacity", ItemCapacity(c.User));
                    }
                });
            }

            Route("GET", "/my/billing_point", c => Obj("free_point", c.User.FreeBillingPoint, "paid_point", c.User.PaidBillingPoint));
            Route("GET", "/platform_products", c => Obj(
                "products", Arr(Master.Rows("SELECT * FROM platform_products ORDER BY price").Select(p => Obj("product_id", p.Str("product_id"), "price", p.Int("price"), "point", p.Int("point"))).ToList()),
                "birthdate_registration", c.User.Birthdate != null));
            Route("POST", "/my/birthdate_registration", c =>
            {
                var text = Text(c.Body, "birthdate");
                if (text.Length != 6 || !int.TryParse(text.Substring(0, 4), out var year) || !int.TryParse(text.Substring(4), out var month)
                    || month < 1 || month > 12 || year < 1900 || new DateTime(year, month, 1) > Clock().Date)
                    throw new ApiError(422, "E5003", "the birthdate must be a past month, YYYYMM");
                c.User.Birthdate = text;
                return Obj();
            });
            // Nothing is paid on this server: every receipt is refused and no point is credited.
            Route("POST", "/purchase/receipts", c => throw new ApiError(402, "A2306", "the purchase was not paid"));
        }

        Row ShopProduct(string shopId, long productId)
        {
            var shop = Master.Row("SELECT * FROM shops WHERE id = $1", shopId) ?? throw new ApiError(404, "E5004", "no shop " + shopId);
            if (shop.Long("end_at") != 0 && Now >= shop.Long("end_at")) throw new ApiError(409, "E5005", "the shop is closed");
            return Master.Row("SELECT * FROM shop_products WHERE id = $1 AND shop_id = $2", productId, shopId) ?? throw new ApiError(404, "E5006", "no product " + productId);
        }

        /// <summary>The unit price of the n-th bought (LogicUtil.CalcPriceByQuantity).</summary>
        static int UnitPrice(Row p, int n)
        {
            int limit = p.Int("purchase_limit_quantity");
            if (limit <= 1) return p.Int("first_price");
            float rate = Math.Clamp((float)(n - 1) / (limit - 1), 0f, 1f);
            return p.Int("first_price") + (int)MathF.Round((float)((p.Int("last_price") - p.Int("first_price")) * Math.Pow(rate, p.Double("growth"))));
        }

        void PayProduct(User user, Row p, int quantity, bool take)
        {
            int bought = user.Count("shop:" + p.Long("id")), limit = p.Int("purchase_limit_quantity");
            if (quantity <= 0 || (limit > 0 && bought + quantity > limit)) throw new ApiError(422, "E5007", "cannot buy " + quantity + " more");
            int price = Enumerable.Range(bought + 1, quantity).Sum(n => UnitPrice(p, n));
            var resource = (ConsumptionResourceId)p.Int("consumption_resource_id");
            ref int purse = ref user.Money;
            if (resource == ConsumptionResourceId.FriendPoint) purse = ref user.FriendPoint;
            else if (resource == ConsumptionResourceId.BraveCoinPoint) purse = ref user.BraveCoin;
            else if (resource == ConsumptionResourceId.BillingPoint)
            {
                if (take) PayBilling(user, price);
                else if (user.FreeBillingPoint + user.PaidBillingPoint < price) throw new ApiError(422, "A2306", "not enough billing points");
                return;
            }
            if (purse < price) throw new ApiError(422, "A2306", "not enough " + resource);
            if (take) purse -= price;
        }

        /// <summary>Takes billing points, the free ones first.</summary>
        void PayBilling(User user, int amount)
        {
            if (user.FreeBillingPoint + user.PaidBillingPoint < amount) throw new ApiError(422, "A2306", "not enough billing points");
            int free = Math.Min(user.FreeBillingPoint, amount);
            user.FreeBillingPoint -= free;
            user.PaidBillingPoint -= amount - free;
        }

        void CheckBillingService(User user, string kind)
        {
            int price = SettingInt(kind == "item_capacity" ? "item_capacity_price" : kind + "_price");
            if (user.FreeBillingPoint + user.PaidBillingPoint < price) throw new ApiError(422, "A2306", "not enough billing points");
            if (kind == "item_capacity" && ItemCapacity(user) + SettingInt("item_capacity_step") > SettingInt("max_item_capacity"))
                throw new ApiError(422, "E5008", "the item box is at its largest");
        }

        /// <summary>The weekday stamina's values as WeekdayStaminaRecoveryTransactionData reads them.</summary>
        JsonData WithStamina(User user, string kind, JsonData json)
        {
            if (kind != "weekday_stamina_recovery") return json;
            int max = SettingInt("max_weekday_stamina");
            json["current"] = WeekdayStamina(user);
            json["max"] = max;
            json["full_recover_at"] = (int)FullAt(user.WeekdayStamina, user.WeekdayStaminaAt, max, SettingInt("weekday_stamina_recovery_second"));
            return json;
        }
    }
}
