/*
 * Stand-in for the game server: a plain Texas Hold'em hand ranking. The best five of the given
 * cards win; a higher kind of hand beats a lower one, and within a kind the ranks that make it up
 * decide, then the kickers.
 */
using System.Collections.Generic;
using System.Linq;
using SYNETOR.Cards2;
using SYNETOR.Cards2.Poker;

namespace SYNETOR.Actors.PokerTable
{
    public class RankedHand
    {
        public HandType Type;
        public long Score;
        public List<PlayingCard> Cards;
    }

    public static class HandRanking
    {
        // From the weakest kind of hand to the strongest.
        private static readonly HandType[] kinds =
        {
            HandType.HighCard, HandType.OnePair, HandType.TwoPairs, HandType.ThreeKind, HandType.Straight,
            HandType.Flush, HandType.FullHouse, HandType.FourKind, HandType.StraightFlush, HandType.RoyalFlush,
        };

        public static RankedHand Best(IList<PlayingCard> cards)
        {
            RankedHand best = null;
            foreach (var five in Combinations(cards.ToList(), 5))
            {
                var hand = Rank(five);
                if (best == null || hand.Score > best.Score)
                    best = hand;
            }
            return best;
        }

        private static IEnumerable<List<PlayingCard>> Combinations(List<PlayingCard> cards, int count)
        {
            if (count == 0)
            {
                yield return new List<PlayingCard>();
                yield break;
            }
            for (var i = 0; i <= cards.Count - count; i++)
                foreach (var rest in Combinations(cards.GetRange(i + 1, cards.Count - i - 1), count - 1))
                {
                    rest.Insert(0, cards[i]);
                    yield return rest;
                }
        }

        private static RankedHand Rank(List<PlayingCard> five)
        {
            // Ranks grouped by how often they occur, the most frequent and then the highest first.
            var groups = five.GroupBy(c => (int)c.Value).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
            var ranks = groups.SelectMany(g => g.Select(c => g.Key)).ToList();
            var flush = five.All(c => c.Kind == five[0].Kind);
            var straight = groups.Count == 5 && (ranks[0] - ranks[4] == 4 || ranks.SequenceEqual(new[] { 12, 3, 2, 1, 0 }));
            if (straight && ranks[0] == 12 && ranks[1] == 3)
                ranks = new List<int> { 3, 2, 1, 0, -1 };
            int kind;
            if (straight && flush)
                kind = ranks[0] == 12 ? 9 : 8;
            else if (groups[0].Count() == 4)
                kind = 7;
            else if (groups[0].Count() == 3 && groups[1].Count() == 2)
                kind = 6;
            else if (flush)
                kind = 5;
            else if (straight)
                kind = 4;
            else if (groups[0].Count() == 3)
                kind = 3;
            else if (groups[0].Count() == 2 && groups[1].Count() == 2)
                kind = 2;
            else
                kind = groups[0].Count() == 2 ? 1 : 0;
            long score = kind;
            foreach (var rank in ranks)
                score = score * 16 + rank + 1;
            return new RankedHand { Type = kinds[kind], Score = score, Cards = five };
        }
    }
}
