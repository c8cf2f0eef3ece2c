/*
 * Runs a shop purchase against a Loopback HTTP server that answers each method and path from a
 * fixed table and records every request. The test fetches the shops through BaseEntity.Get and
 * checks one product's category and price curve. It then posts a transaction and, using the id the
 * POST returns, puts its completion. The recorded calls show the paths and bodies the request
 * entities build.
 */
using System.Collections.Generic;
using System.Text;
using biscuit.Network;
using LitJson;
using Tests.UnityEngineStandIn;
using UnityEngine;
using Xunit;
using Y3.Data;
using Y3.Entities;

namespace Tests.Entities
{
    public class ShopEntityTests
    {
        public ShopEntityTests() { Engine.Reset(); }

        [Fact]
        public void AShopPurchaseGetsTheShopsThenPostsAndPutsItsTransactionAsTheEntitiesBuildThem()
        {
            var answers = new Dictionary<string, string>
            {
                ["GET /api/v1/shops"] = "{\"shops\":[{\"id\":\"s1\",\"end_at\":0,\"products\":{}},{\"id\":\"s2\",\"end_at\":1900000000,\"products\":{\"7\":" +
                    "{\"id\":7,\"order\":1,\"item_category_id\":3,\"item_master_id\":4,\"consumption_resource_id\":4,\"first_price\":100," +
                    "\"last_price\":1000,\"growth\":1.0,\"purchase_limit_quantity\":10,\"purchased_quantity\":2}}}]}",
                ["POST /api/v1/shops/s2/products/7/transactions"] = "{\"transaction\":{\"id\":55,\"shop_product_id\":7}}",
                ["PUT /api/v1/shops/s2/products/7/transactions/55"] = "{\"shop_id\":\"s2\"}",
            };
            var calls = new List<string>();
            // answers holds no entry for any other request, so the lookup throws for an unexpected
            // call.
            using var server = new Loopback(req =>
            {
                calls.Add(req.Method + " " + req.Target + " " + req.Body);
                return (200, "Content-Type: application/json\r\n", Encoding.UTF8.GetBytes(answers[req.Method + " " + req.Target]));
            });
            // The path part of EndPoint is kept, which is why every request target starts with
            // /api/v1.
            APIClient.Instance.EndPoint = "http://api.game.test/api/v1";

            ShopEntity shops = null;
            BaseEntity<ShopEntity>.Get(x => shops = x, e => Assert.Fail(e.bodyText));
            // Get completes asynchronously, so frames are run until its callback has set shops.
            Assert.True(Engine.RunUntil(() => shops != null, 10));
            // Index 1 is the second shop, s2; s1 has no products.
            var shop = shops.shops[1];
            var item = shop.products["7"];
            // The raw ids in the JSON, category 3 and resource 4, are read back as these enum
            // values.
            Assert.Equal((ItemCategory.EnhancementItem, DRAVILOR.Data.ConsumptionResourceId.GameCoinPoint), (item.GetItemCategory(), item.consumption_resource_id));
            // The third unit of ten from 100 to 1000 costs 300; the third to fifth cost 300 + 400 + 500.
            Assert.Equal((300, 1200), (item.CurrentPrice(), item.AllPrice(3, 5)));

            ShopProductTransactionUpdateEntity done = null;
            // The PUT is issued inside the POST's success callback with the transaction and
            // product ids the POST answered (55 and 7), so the two calls always happen in this
            // order.
            BaseEntity<ShopProductTransactionCreateEntity>.Post(new ShopProductTransactionCreateEntity.Request(shop.id, item.id, 3), t =>
                BaseEntity<ShopProductTransactionUpdateEntity>.Put(new ShopProductTransactionUpdateEntity.Request(shop.id, t.transaction.shop_product_id, t.transaction.id),
                    r => done = r, e => Assert.Fail(e.bodyText)), e => Assert.Fail(e.bodyText));
            Assert.True(Engine.RunUntil(() => done != null, 10));
            Assert.Equal("s2", done.shop_id);
            // The GET sends no body, hence its trailing space. Each body repeats the ids that also
            // appear in its path.
            Assert.Equal(new[]
            {
                "GET /api/v1/shops ",
                "POST /api/v1/shops/s2/products/7/transactions {\"shop_id\":\"s2\",\"product_id\":7,\"transaction\":{\"quantity\":3}}",
                "PUT /api/v1/shops/s2/products/7/transactions/55 {\"shop_id\":\"s2\",\"product_id\":7,\"transaction_id\":55}",
            }, calls);
        }
    }
}
