/*
 * Checks in-game rules by calling the managers directly after Play.Start, rather than by playing.
 * It covers ObstacleManager spawning from a StageData, hole detection, where ItemManager places
 * gems and fever items, and how BillingListener maps product ids. SpawnStage and SpawnGem set up
 * the state each check needs. The item checks read spawned items back from Engine.AllObjects and
 * measure them along the line with GetDistanceByClosetPosition. Some placements are random, so
 * those checks use ranges and repeated tries.
 */
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using LineBomb.Ingame;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    // The rules play rests on: obstacle spawning, item places and fever pacing, product ids.
    public class RuleTests
    {
        private static Map Map => Singleton<MapGenerator>.Instance.Map;

        // a stage of 3 small, 2 big spikes and a hole with skin code "s-1, b-0", spawned over the map as it grows
        private static List<ObstacleBase> SpawnStage()
        {
            Play.Start();
            GlobalValue.gameType = GameType.Stage;
            var om = Singleton<ObstacleManager>.Instance;
            om.OnStartedGame();
            // Sets six obstacles in all (3 + 2 + 1). The skin code gives small spikes skin 1 and
            // big spikes skin 0.
            om.SetValuesByCurrDifficulty(new StageData { Smallspike = 3, Bigspike = 2, Holespike = 1, Ballspeed = 8, Obstacleminimalinterval = 3, Obstacleminimaladditional = 1, Patternminimalinterval = 3, Patternminimaladditional = 1, Skincode = "s-1, b-0" }, true);
            // Each AddPointAndObstacles grows the map and may spawn more obstacles. The loop stops
            // once the closing flag exists or after 20 points, and returns the manager's own list.
            for (var i = 0; i < 20 && !om.obstacleList.Any(o => o.obstacleType == ObstacleType.FlagSpike); i++)
                Singleton<MapGenerator>.Instance.AddPointAndObstacles(false);
            return om.obstacleList;
        }

        [Fact]
        public void ObstaclesFollowStageCountsSkinCodesAndEndWithFlag()
        {
            var list = SpawnStage();
            // The total is 3 + 2 + 1 = 6; the flag is not counted in it.
            Assert.Equal(6, GlobalValue.currChallengeMaxObstacleCount);
            Assert.Equal(new[] { (ObstacleType.SmallSpike, 3), (ObstacleType.BigSpike, 2), (ObstacleType.HoleSpike, 1), (ObstacleType.FlagSpike, 1) },
                new[] { ObstacleType.SmallSpike, ObstacleType.BigSpike, ObstacleType.HoleSpike, ObstacleType.FlagSpike }.Select(t => (t, list.Count(o => o.obstacleType == t))));
            foreach (var o in list.Where(o => o.obstacleType == ObstacleType.SmallSpike || o.obstacleType == ObstacleType.BigSpike))
            {
                var sprite = o.GetComponentInChildren<SpriteRenderer>();
                // The index comes from the skin code: "s-1" gives sprite SmallSpike_1, and "b-0"
                // gives BigSpike_0.
                var idx = o.obstacleType == ObstacleType.SmallSpike ? 1 : 0;
                Assert.Equal(o.obstacleType + "_" + idx, sprite.sprite.name);
                // the collider shape is picked by the sprite name's `_<index>`
                Assert.Equal(o.pointsArrayList[idx].points, sprite.GetComponent<PolygonCollider2D>().points);
            }
            // The flag's distance along the line must exceed every other obstacle's, so it comes
            // last.
            var flag = Map.GetDistanceByClosetPosition(list.Single(o => o.obstacleType == ObstacleType.FlagSpike).transform.position);
            Assert.All(list.Where(o => o.obstacleType != ObstacleType.FlagSpike), o => Assert.True(Map.GetDistanceByClosetPosition(o.transform.position) < flag));
            // The last recorded spawn position is also the furthest one.
            Assert.Equal(GlobalValue.spawnPosList.Max(), GlobalValue.spawnPosList.Last());
        }

        [Fact]
        public void HoleSwallowsOnlyWhileEnabled()
        {
            var hole = (HoleSpike)SpawnStage().Single(o => o.obstacleType == ObstacleType.HoleSpike);
            var om = Singleton<ObstacleManager>.Instance;
            // Distance of the hole's centre along the line. Swallowing reaches 0.9 × 0.75 = 0.675
            // past it, so 0.6 is inside and 0.7 is outside.
            var d = Map.GetDistanceByClosetPosition(hole.transform.position);
            Assert.True(om.IsOnHole(d));
            Assert.True(om.IsOnHole(d + 0.6f));
            Assert.False(om.IsOnHole(d + 0.7f)); // 0.9 of half the hole width (1.5)
            // Once the hole is blown up, even its centre no longer counts.
            hole.BlowUpObstacle(false, false, false);
            Assert.False(om.IsOnHole(d));
        }

        private static ObstacleSpawnInfo Info(ObstacleType type, bool inverse, bool jumpable, bool both, float pos, float half = 0.25f)
        {
            // half is the skin half-width along the line. It defaults to 0.25; 0.6 and 0.75 are
            // used below for big spikes and holes.
            return new ObstacleSpawnInfo(inverse, jumpable, both, type) { spawnDistancePos = pos, skinWidthHalf = half };
        }

        private static ItemBase[] Items(ItemType type)
        {
            return Engine.AllObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<ItemBase>()).Where(i => i != null && i.itemType == type).ToArray();
        }

        // one gem for these obstacles: (distance along the line, on the inverse side, height above the line)
        private static (float d, bool inverse, float height) SpawnGem(params ObstacleSpawnInfo[] obstacles)
        {
            var items = Singleton<ItemManager>.Instance;
            // Clearing first means Single() below sees only this call's gem; it throws if none or
            // several spawn.
            items.ClearAllItems();
            // MeterForGem is set to 8 before each call, the value these checks use to have a gem
            // due.
            Singleton<IngameController>.Instance.MeterForGem = 8;
            items.ItemSpawnProcess(obstacles.ToList(), new List<ObstacleSpawnInfo>(), obstacles.Last(), obstacles.Length, Map);
            var gem = Items(ItemType.Gem).Single();
            var d = Map.GetDistanceByClosetPosition(gem.transform.position);
            // Height is the straight distance from the gem to the line point at its own distance.
            // A negative y scale marks the inverse side.
            var height = Vector3.Distance(gem.transform.position, Map.GetMapPositionByDistance(d));
            return (d, gem.transform.localScale.y < 0, height);
        }

        [Fact]
        public void GemsLandBetweenSpikesOppositeWallsOrOverHoles()
        {
            Play.Start();
            // two small spikes on one side: on that side, between them
            var g = SpawnGem(Info(ObstacleType.SmallSpike, false, true, false, 5), Info(ObstacleType.SmallSpike, false, true, false, 15));
            Assert.False(g.inverse);
            // The gem lies between spikes at 5 and 15, at least 0.2 from each centre, and 0.5 to 2
            // above the line.
            Assert.InRange(g.d, 5.2f, 14.8f);
            Assert.InRange(g.height, 0.5f, 2f);
            // a big spike (can't be jumped): on the other side, next to it
            g = SpawnGem(Info(ObstacleType.BigSpike, false, false, false, 10, 0.6f));
            Assert.True(g.inverse);
            Assert.InRange(g.d, 8.9f, 11.1f);
            // a hole: up in the air over it
            g = SpawnGem(Info(ObstacleType.HoleSpike, false, false, true, 10, 0.75f));
            Assert.InRange(g.d, 9.8f, 10.2f);
            Assert.True(g.height > 2.5f);

            // two gems due (one kept from a spawn with no place), big spikes on both sides at one place: a gem
            // that would overlap the other (at random, so a few tries) waits for the next spawn; none is lost
            var items = Singleton<ItemManager>.Instance;
            var none = new List<ObstacleSpawnInfo>();
            var both = new List<ObstacleSpawnInfo> { Info(ObstacleType.BigSpike, false, false, false, 10, 0.6f), Info(ObstacleType.BigSpike, true, false, false, 10, 0.6f) };
            var next = new List<ObstacleSpawnInfo> { Info(ObstacleType.BigSpike, false, false, false, 30, 0.6f) };
            // Ten tries, because the spot within the place is random.
            for (var i = 0; i < 10; i++)
            {
                items.ClearAllItems();
                Singleton<IngameController>.Instance.MeterForGem = 8;
                // A spawn with no obstacles and no last obstacle leaves the due gem unplaced but
                // kept. Resetting MeterForGem then makes a second gem due.
                items.ItemSpawnProcess(none, none, null, 0, Map);
                Singleton<IngameController>.Instance.MeterForGem = 8;
                // Big spikes on both sides at 10 give one place. If the two gems' spots would
                // overlap, the second waits for the spike at 30.
                items.ItemSpawnProcess(both, none, both[1], 2, Map);
                items.ItemSpawnProcess(next, none, next[0], 1, Map);
                Assert.Equal(2, Items(ItemType.Gem).Length);
                // After the three calls exactly two gems exist, and both are parented to the map.
                Assert.All(Items(ItemType.Gem), gem => Assert.Equal(Map.transform, gem.transform.parent));
            }
        }

        [Fact]
        public void FeverItemsArePacedByMeters()
        {
            Play.Start();
            var ingame = Singleton<IngameController>.Instance;
            var items = Singleton<ItemManager>.Instance;
            items.OnStartedGame();
            var hole = new List<ObstacleSpawnInfo> { Info(ObstacleType.HoleSpike, false, false, true, 10, 0.75f) };
            var spawnedAt = new List<int>();
            // One hole spawn per score from 0 to 300. A fever item counts as spawned at a score
            // when the active count rises, since fever items are never cleared here.
            for (var score = 0; score <= 300; score++)
            {
                ingame.Score = score;
                var before = Items(ItemType.Fever).Length;
                items.ItemSpawnProcess(hole, new List<ObstacleSpawnInfo>(), hole[0], 1, Map);
                if (Items(ItemType.Fever).Length > before) spawnedAt.Add(score);
            }
            // first after feverIgnoreFirstSpawnMeter (20) within feverSpawnRandomRange (20), then each
            // after feverIgnoreSpawnMeter (60) past the last, again within the random range
            Assert.InRange(spawnedAt[0], 21, 41);
            // There are at least three spawns by 300, and every gap between consecutive ones lies
            // in 61 to 81. For example, a first spawn at 30 puts the next between 91 and 111.
            Assert.True(spawnedAt.Count >= 3);
            Assert.All(spawnedAt.Zip(spawnedAt.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 61, 81));
        }

        [Fact]
        public void BillingListenerReadsProductIds()
        {
            var listener = new GameObject("Listener").AddComponent<BillingListener>();
            var got = new List<string>();
            listener.OnBuyedGem = idx => got.Add("gem " + idx);
            listener.OnBuyedRemoveAd = () => got.Add("remove ad");
            // A Consumable "gemN" calls OnBuyedGem with N-1, so gem3 gives 2 and gem1 gives 0. A
            // NonConsumable "remove_ad" calls OnBuyedRemoveAd.
            listener.OnBuyed(ProductType.Consumable, "gem3");
            listener.OnBuyed(ProductType.Consumable, "gem1");
            listener.OnBuyed(ProductType.NonConsumable, "remove_ad");
            // An id with the wrong product type, or an unknown id, calls nothing.
            listener.OnBuyed(ProductType.Consumable, "remove_ad");
            listener.OnBuyed(ProductType.Consumable, "coin5");
            listener.OnBuyed(ProductType.NonConsumable, "gem2");
            Assert.Equal(new[] { "gem 2", "gem 0", "remove ad" }, got);
        }
    }
}
